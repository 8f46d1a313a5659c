using System.Windows;
using System.Windows.Input;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf
{
    /// <summary>
    /// A window of one more remote monitor of a viewer session.
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class RemoteDesktopSubWindow : Window
    {
        public RemoteDesktopSubWindow(RemoteDesktopSubWindowVM viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            DisplaySessionWindow.Wire(this, viewModel);
        }

        private void Image_OnMouseEnter(object sender, MouseEventArgs e) => ((RemoteDesktopWindowVMBase)DataContext).OnImageMouseEnter(sender);

        private void Image_OnMouseLeave(object sender, MouseEventArgs e) => ((RemoteDesktopWindowVMBase)DataContext).OnImageMouseLeave(sender);
    }
}
