using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf
{
    /// <summary>
    /// The viewer's window of an outgoing session (its DataContext is the RemoteDesktopWindowVM that the
    /// engine draws into).
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class RemoteDesktopWindow : Window
    {
        public RemoteDesktopWindow()
        {
            InitializeComponent();
            DisplaySessionWindow.Wire(this, (RemoteDesktopWindowVMBase)DataContext);
        }

        private void Image_OnMouseEnter(object sender, MouseEventArgs e) => ((RemoteDesktopWindowVMBase)DataContext).OnImageMouseEnter(sender);

        private void Image_OnMouseLeave(object sender, MouseEventArgs e) => ((RemoteDesktopWindowVMBase)DataContext).OnImageMouseLeave(sender);

        private void CustomPassword_OnPasswordChanged(object sender, RoutedEventArgs e) => ((RemoteDesktopWindowVM)DataContext).CustomPassword = ((PasswordBox)sender).Password;

        private void SessionPassword_OnPasswordChanged(object sender, RoutedEventArgs e) => ((RemoteDesktopWindowVM)DataContext).UserPasswordForUnattendedAccess = ((PasswordBox)sender).Password;

        // The view model clears the password it took; the box follows when its screen closes.
        private void SessionPassword_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                ((PasswordBox)sender).Clear();
        }
    }
}
