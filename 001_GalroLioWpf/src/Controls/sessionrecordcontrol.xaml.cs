/*
 * User control that takes a SessionRecordVM through a dependency property. Whenever that value
 * changes, it loads the theme dictionary named by the view model's ControlStyle from the Themes
 * folder and merges it into its own resources. Setting the value through the CLR wrapper also
 * raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GalroLio.Wpf.ViewModel;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Логика взаимодействия для SessionRecordControl.xaml
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public partial class SessionRecordControl : UserControl, INotifyPropertyChanged
    {
        private const string ClsName = "SessionRecordControl";

        /// <summary>
        /// AdjustControl is the change callback, so it also runs when a binding or style sets the
        /// value through SetValue; that path skips the wrapper and its PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SessionRecordVMProperty = DependencyProperty.Register(
            "SessionRecordVM",
            typeof(SessionRecordVM),
            typeof(SessionRecordControl),
            new FrameworkPropertyMetadata(AdjustControl));

        public SessionRecordVM SessionRecordVM
        {
            get { return (SessionRecordVM)GetValue(SessionRecordVMProperty); }
            set
            {
                SetValue(SessionRecordVMProperty, value);
                OnPropertyChanged("SessionRecordVM");
            }
        }

        public SessionRecordControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each non-null change appends another dictionary and keeps the earlier ones; among merged
        /// dictionaries, the one added last wins for duplicate keys. For example, ControlStyle
        /// "Dark.xaml" loads /Themes/Dark.xaml. A load failure is logged and leaves the resources
        /// unchanged.
        /// </summary>
        private static void AdjustControl(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var control = source as SessionRecordControl;
                if (control == null)
                {
                    return;
                }
                if (control.SessionRecordVM == null)
                {
                    return;
                }

                ResourceDictionary themeDictionary = Application.LoadComponent(
                    new Uri("/Themes/" + control.SessionRecordVM.ControlStyle, UriKind.Relative)) as ResourceDictionary;
                control.Resources.MergedDictionaries.Add(themeDictionary);
            }
            catch (Exception ex)
            {
                Logger.Error("SessionRecordControl.AdjustControl", ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
