/*
 * A user control whose only state in this code is the bool dependency property IsProgress, which
 * defaults to false and is readable and settable through the wrapper property; its change callback
 * has an empty body, so a change runs no code here.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace TorbeRo.Shared.WPF.Controls
{
    [Obfuscation]
    public partial class RoundProgressBar : UserControl
    {
        [Obfuscation]
        public static readonly DependencyProperty IsProgressProperty =
            DependencyProperty.Register("IsProgress", typeof (bool), typeof (RoundProgressBar), new UIPropertyMetadata(false, OnIsProgressChanged));
        [Obfuscation]
        public bool IsProgress
        {
            get { return (bool) GetValue(IsProgressProperty); }
            set { SetValue(IsProgressProperty, value); }
        }
        public RoundProgressBar()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Registered as IsProgress's change callback; because its body is empty, a new value is
        /// only stored in the property.
        /// </summary>
        [Obfuscation]
        private static void OnIsProgressChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {}
    }
}
