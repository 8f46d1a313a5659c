using System;
using System.Windows;
using GalroLio.WinApi;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// Files dropped on the viewer's window from the local desktop: their paths and the drop point (in
    /// screen pixels) go to the window's view model, which sends them to the remote side.
    /// </summary>
    public class DropHelper
    {
        private readonly Window _window;
        private readonly RemoteDesktopWindowVMBase _viewModel;

        public DropHelper(Window window, RemoteDesktopWindowVMBase viewModel)
        {
            _window = window;
            _viewModel = viewModel;
            _window.AllowDrop = true;
            _window.DragOver += OnDragOver;
            _window.Drop += OnDrop;
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            e.Effects = _viewModel.DragDropFilesEnabled && e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (!_viewModel.DragDropFilesEnabled || !(e.Data.GetData(DataFormats.FileDrop) is string[] files) || files.Length == 0)
                    return;
                var point = _window.PointToScreen(e.GetPosition(_window));
                _viewModel.OnFilesDropEvent(new WinApiCommon.PointApi { X = (int)point.X, Y = (int)point.Y }, files);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Logger.Error("DropHelper.OnDrop", ex);
            }
        }
    }
}
