using System.Windows;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf
{
    /// <summary>
    /// Hands a display window's life, mouse and drop events to its view model.
    /// </summary>
    internal static class DisplaySessionWindow
    {
        public static void Wire(Window window, DisplaySessionWindowVMBase viewModel)
        {
            window.Loaded += viewModel.OnLoaded;
            window.ContentRendered += viewModel.OnContentRendered;
            window.Closing += viewModel.Closing;
            window.Closed += viewModel.Closed;
            window.LocationChanged += (s, e) => viewModel.OnLocationChanged();
            window.MouseMove += (s, e) => viewModel.AnimationToolBox(e);
            // A viewer's window takes dropped files once its view model has the window (OnLoaded).
            if (viewModel is RemoteDesktopWindowVMBase remoteDesktop)
                window.Loaded += (s, e) => _ = remoteDesktop.DropHelper;
        }
    }
}
