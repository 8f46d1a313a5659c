using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalroLio.Common;
using TorbeRo.Shared;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The viewer's windows of its further remote monitors (all monitors in separate windows), one per
    /// monitor index, created when the monitor's first picture size comes and closed with the session.
    /// </summary>
    public class RemoteDesktopSubWindowItems
    {
        private readonly IRemoteDesktopWindowInternal _main;
        private readonly Dictionary<int, RemoteDesktopSubWindow> _windows = new Dictionary<int, RemoteDesktopSubWindow>();

        public RemoteDesktopSubWindowItems(IRemoteDesktopWindowInternal main)
        {
            _main = main;
        }

        private IEnumerable<RemoteDesktopSubWindowVM> Items => _windows.Values.Select(w => (RemoteDesktopSubWindowVM)w.DataContext);

        private RemoteDesktopSubWindowVM Item(int monitorIndex) =>
            _windows.TryGetValue(monitorIndex, out var window) ? (RemoteDesktopSubWindowVM)window.DataContext : null;

        public void Show(int monitorIndex)
        {
            WpfHelper.InvokeMethod(() =>
            {
                if (!_windows.TryGetValue(monitorIndex, out var window))
                {
                    window = new RemoteDesktopSubWindow(new RemoteDesktopSubWindowVM(_main, monitorIndex));
                    ((RemoteDesktopSubWindowVM)window.DataContext).RestoreWindowLocationOnStart(window, TorbeRo.Shared.WpfHelper.GetWin32Window(_main.GetOwnerWindow()).Handle);
                    _windows.Add(monitorIndex, window);
                    window.Show();
                }
            }, false);
        }

        public void SetImage(int monitorIndex, IntPtr hBitmap) => Item(monitorIndex)?.SetImage(monitorIndex, hBitmap);

        public void SetImageSize(int monitorIndex, BitmapSizeMode bitmapSizeMode, System.Drawing.Size size) =>
            WpfHelper.InvokeMethod(() => Item(monitorIndex)?.SetImageSize(monitorIndex, bitmapSizeMode, size), false);

        /// <summary>Brings the monitor's window forward.</summary>
        public void Activate(int monitorIndex)
        {
            if (_windows.TryGetValue(monitorIndex, out var window))
            {
                window.Show();
                window.Activate();
            }
        }

        /// <summary>Shows again the windows the user hid.</summary>
        public void RestoreHidden()
        {
            foreach (var window in _windows.Values.Where(w => !w.IsVisible))
                window.Show();
        }

        public void CloseAll()
        {
            WpfHelper.InvokeMethod(() =>
            {
                foreach (var window in _windows.Values.ToList())
                    window.Close();
                _windows.Clear();
            }, false);
        }

        public void SetTitle()
        {
            foreach (var item in Items)
                item.SetTitle();
        }

        public void SetCursor(Cursor cursor)
        {
            foreach (var window in _windows.Values)
                window.Cursor = cursor;
        }

        public void SetControlEnabled(bool value)
        {
            foreach (var item in Items)
                item.IsControlEnabled = value;
        }

        public void SetServerRedrawInProgress(bool value)
        {
            foreach (var item in Items)
                item.IsServerRedrawInProgress = value;
        }

        public void OnIdleModeChanged(bool isIdleMode, bool isReconnectionInProgress)
        {
            foreach (var item in Items)
            {
                item.IsIdleMode = isIdleMode;
                item.IsServerReconnectionInProgress = isReconnectionInProgress;
            }
        }

        public void SetBackgroundColor(int color)
        {
            foreach (var item in Items)
                item.BackgroundColor = color;
        }

        /// <summary>
        /// The remote monitors changed: windows of monitors no longer shown in separate windows close.
        /// </summary>
        public void SetSourceConfig()
        {
            var config = _main.GetOutgoingConnection()?.ServerScreenConfig;
            var shown = config != null && config.MultiMonitorMode == MultiMonitorMode.AllMonitorsOnMultipleWindows
                ? config.GetActiveMonitorIndexes()
                : new List<int>();
            WpfHelper.InvokeMethod(() =>
            {
                foreach (var index in _windows.Keys.Where(i => !shown.Contains(i)).ToList())
                {
                    _windows[index].Close();
                    _windows.Remove(index);
                }
            }, false);
        }
    }
}
