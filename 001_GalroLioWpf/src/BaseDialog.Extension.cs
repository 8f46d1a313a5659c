using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.Wpf.Utils;
using GalroLio.Wpf.ViewModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TorbeRo.Shared;
using GalroLio.WinApi;

namespace GalroLio.Wpf
{
    /// <summary>
    /// This static class contains extension methods, to work on a given window
    /// </summary>
    [System.Reflection.Obfuscation]
    public static class BaseDialogExtension
    {
        /// <summary>
        /// Restore window location from configuration. 3 cases:
        /// 1. has no window config, then populates default window location
        /// 2. has window config, then restores window location from config
        /// 3. otherwise window is centered on its owner or on the default monitor
        /// </summary>
        /// <param name="window">It is supposed, that window, extended by extension method is BaseDialog</param>
        /// <param name="dialogWindowVM">WindowVM</param>
        public static void RestoreWindowLocation(this Window window, DialogWindowVM dialogWindowVM)
        {
            // Starts from the window's current rectangle. Fields without a configured or saved
            // value keep it.
            System.Drawing.Rectangle workArea = WindowPosition.GetWindowRectangle(window);
            // An empty WindowConfigName means no saved entry is read here or written on close.
            bool isTrackWindowChanges = !string.IsNullOrEmpty(dialogWindowVM.WindowConfigName);
            bool willRestoreManually = false; // Window positiont hasn't been defined

            if (isTrackWindowChanges && dialogWindowVM.SaveWindowSize)
            {
                window.MinWidth = dialogWindowVM.MinWidth;
                window.MinHeight = dialogWindowVM.MinHeight;
                // SizeToContent is cleared so content sizing cannot override the restored Width
                // and Height.
                window.ClearValue(Window.SizeToContentProperty);
            }


            WindowConfig windowConfig = isTrackWindowChanges ? RaConfig.Instance.WindowsSettings.FirstOrDefault(a => a.Name == dialogWindowVM.WindowConfigName): null;
            bool needMaximagize = false;

            if (windowConfig == null)
            {
                // -1 means unset. Any value of 0 or above, including 0, is applied.
                if (dialogWindowVM.DefaultWidth > -1)
                    workArea.Width = dialogWindowVM.DefaultWidth;

                if (dialogWindowVM.DefaultHeight > -1)
                    workArea.Height = dialogWindowVM.DefaultHeight;

                // Only a default Left or Top switches to explicit placement. Default sizes alone
                // are still centered.
                if (dialogWindowVM.DefaultLeft > -1)
                {
                    workArea.X = dialogWindowVM.DefaultLeft;
                    willRestoreManually = true;
                }

                if (dialogWindowVM.DefaultTop > -1)
                {
                    workArea.Y = dialogWindowVM.DefaultTop;
                    willRestoreManually = true;
                }

            }
            else
            {

                if (dialogWindowVM.SaveWindowSize)
                {
                    // Saved sizes of zero or less are ignored.
                    if (windowConfig.Width > 0)
                        workArea.Width = windowConfig.Width;
                    if (windowConfig.Height > 0)
                        workArea.Height = windowConfig.Height;
                }

                if (dialogWindowVM.SaveWindowLocation)
                {
                    workArea.X = windowConfig.Left;
                    workArea.Y = windowConfig.Top;
                    needMaximagize = windowConfig.IsMaximized;
                    willRestoreManually = true;
                }

                if (dialogWindowVM.SaveTopmost)
                {
                    dialogWindowVM.Topmost = windowConfig.Topmost;
                }
            }

            // Windows without an explicit position are centered on their owner or, if there is
            // none, on DefaultMonitorHandle. Explicit positions go through FitRectangle instead.
            if (!willRestoreManually)
            {
                if (window.Owner != null)
                {
                    WindowPosition.CenterRectangle(ref workArea, window.ResizeMode, window.Owner);
                }
                else
                {
                    WindowPosition.CenterRectangle(ref workArea, window.ResizeMode, dialogWindowVM.DefaultMonitorHandle);
                }
            }
            else
            {
                WindowPosition.FitRectangle(ref workArea, window.ResizeMode);
            }

            WindowPosition.Set(window, workArea);

            // The window is first placed at the saved normal bounds, then maximized. Un-maximizing
            // therefore returns to those bounds.
            if (needMaximagize)
            {
                if (window.IsLoaded)
                {
                    window.WindowState = WindowState.Maximized;
                }
                else
                {
                    RoutedEventHandler onLoaded = null;
                    onLoaded = (s, e) =>
                    {
                        window.Loaded -= onLoaded;
                        window.WindowState = WindowState.Maximized;
                    };
                    window.Loaded += onLoaded;
                }
            }

        }

        /// <summary>
        /// Save window location and configuration parameters. 
        /// 4 cases:
        /// 1. WindowConfigName of DialogVM is not empty and there was no WindowConfig, create new
        /// 2. WindowConfigName of DialogVM is not empty and there is WindowConfig, take it
        /// 3. IsMaximized saves not the window position, but a position inside the work area of the window's monitor
        /// 4. Save WindowConfigParameters, when needed
        /// </summary>
        /// <param name="window">It is supposed, that window, extended by extension method is BaseDialog</param>
        /// <param name="dialogWindowVM">WindowVM</param>
        public static void SaveWindowLocation(this Window window, DialogWindowVM dialogWindowVM)
        {
            // Windows without a WindowConfigName are never persisted.
            if (string.IsNullOrEmpty(dialogWindowVM.WindowConfigName))
                return;

            var windowConfig 
                = (from a in RaConfig.Instance.WindowsSettings where a.Name == dialogWindowVM.WindowConfigName select a).FirstOrDefault();

            if (windowConfig == null) // The Window has not been saved yet
            {   // Create new window configuration
                windowConfig = new WindowConfig();
                // A new entry is added before being filled. Name is set on both paths below.
                RaConfig.Instance.WindowsSettings.Add(windowConfig);
            }

            windowConfig.Name = dialogWindowVM.WindowConfigName;

            if (dialogWindowVM.SaveWindowSize)
            {
                // Width and Height are truncated to whole device-independent units.
                windowConfig.Width = (int)window.Width;
                windowConfig.Height = (int)window.Height;
            }

            if (dialogWindowVM.SaveWindowLocation)
            {
                windowConfig.IsMaximized = (window.WindowState == WindowState.Maximized);
                // A maximized window stores a point 100 units inside its monitor's work area, so
                // it reopens on the same monitor. Example: a work area at (1920, 0) gives Left
                // 2020 and Top 100.
                if (windowConfig.IsMaximized)
                {
                    var monitorInfo = WinMonitors.MonitorInfoFromWindow(window.GetWin32Window().Handle, WinApiMonitors.MonitorFromPointFlags.MONITOR_DEFAULTTOPRIMARY);
                    var bounds = monitorInfo.GetWorkRectScaled();
                    windowConfig.Left = bounds.Left + 100;
                    windowConfig.Top = bounds.Top + 100;
                }
                else
                {
                    windowConfig.Top = (int)window.Top;
                    windowConfig.Left = (int)window.Left;
                }
            }

            if (dialogWindowVM.SaveTopmost)
            {
                windowConfig.Topmost = window.Topmost;
            }

            if (dialogWindowVM.SaveOrientation)
            {
                windowConfig.OrientationVertical = dialogWindowVM.Orientation == System.Windows.Controls.Orientation.Vertical;
            }

            if (dialogWindowVM.SaveCollapsedMode)
            {
                windowConfig.IsCollapsed = dialogWindowVM.IsCollapsed;
            }

            // Persists the whole configuration on every save.
            RaConfig.Instance.Save();
        }
    }
}
