using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Shows a control inside the chrome of its DialogWindowVM (title, bottom panel with the
    /// OK, Cancel, Apply and extra buttons). In a BaseDialog it shows the dialog's UserControl;
    /// given a UserControl (an item of ModalControlsVM) it shows that one and tells its view
    /// model it is loaded. The chrome takes the view model as its data context, so that the
    /// control's own data context (an item of the owner's list) still feeds its UserControl binding.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class ModalControl : UserControl
    {
        public static readonly DependencyProperty UserControlProperty =
            DependencyProperty.Register(nameof(UserControl), typeof(UserControl), typeof(ModalControl),
                new FrameworkPropertyMetadata(null, (d, e) => ((ModalControl)d).chrome.DataContext = (e.NewValue as UserControl)?.DataContext as DialogWindowVM));

        /// <summary>
        /// In a BaseDialog, the dialog's control even before this one loads.
        /// </summary>
        public UserControl UserControl
        {
            get => (UserControl)GetValue(UserControlProperty) ?? (Parent as BaseDialog)?.UserControl;
            set => SetValue(UserControlProperty, value);
        }

        public ModalControl()
        {
            InitializeComponent();
        }

        private void ModalControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (GetValue(UserControlProperty) == null)
            {
                if (Window.GetWindow(this) is BaseDialog dialog)
                    SetBinding(UserControlProperty, new Binding(nameof(BaseDialog.UserControl)) { Source = dialog });
                return;
            }

            (chrome.DataContext as DialogWindowVM)?.OnLoaded(UserControl, e);
        }
    }
}
