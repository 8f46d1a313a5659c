/*
 * Positions WPF windows by working on System.Drawing rectangles. GetWindowRectangle reads a
 * window's bounds, the Center and Fit methods adjust the rectangle, and Set writes it back. Screen
 * areas come from a monitor's scaled work rectangle, and the primary monitor is the fallback when
 * no monitor is found. Each centering path finishes with FitRectangle, which clamps the rectangle
 * into the monitor that contains its top-left corner. Most methods catch every exception, log it
 * with the ClsName prefix, and then return null or leave the rectangle as far as it had been
 * changed.
 */
using System;
using System.Drawing;
using System.Windows;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.SystemInfo;
using GalroLio.WinApi;
using TorbeRo.Shared;

namespace GalroLio.Wpf.Utils
{
    public class WindowPosition
    {
        /// <summary>
        /// Used as the prefix in every error log message in this class.
        /// </summary>
        private const string ClsName = "WindowPosition";

        /// <summary>
        /// Get adjusted screen rectangle (work area of the screen taking scaling into account),
        /// where the specified window is mostly located.
        /// </summary>
        /// <param name="window">The window info.</param>
        /// <returns>Window position rectangle.</returns>
        public static Rectangle? GetScreenRectangle(Window window)
        {
            try
            {
                MonitorInfo monitorInfo = null;

                if (window != null)
                {
                    // MONITOR_DEFAULTTOPRIMARY asks the lookup for the primary monitor when the
                    // window is on none. A null window, or a null lookup result, also falls back
                    // to the primary monitor below.
                    monitorInfo = WinMonitors.MonitorInfoFromWindow(WpfHelper.GetWin32Window(window).Handle, WinApiMonitors.MonitorFromPointFlags.MONITOR_DEFAULTTOPRIMARY);
                }

                if (monitorInfo == null)
                {
                    monitorInfo = new MonitorsInfo().PrimaryMonitorInfo();
                }

                return monitorInfo.GetWorkRectScaled();
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.GetScreenRectangle", e);

                return null;
            }
        }

        /// <summary>
        /// Get adjusted screen rectangle (work area of the screen taking scaling into account)
        /// of the specified monitor.
        /// </summary>
        /// <param name="monitorHandle">The monitor handle.</param>
        public static Rectangle? GetScreenRectangle(IntPtr monitorHandle)
        {
            try
            {
                // Unlike the window overload, there is no primary fallback here; a null result is
                // passed on, and CenterRectangle(IntPtr) supplies the primary monitor itself.
                MonitorInfo monitorInfo = WinMonitors.MonitorInfoFromHandle(monitorHandle);

                if (monitorInfo == null)
                {
                    return null;
                }

                return monitorInfo.GetWorkRectScaled();
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.GetScreenRectangle", e);

                return null;
            }
        }

        /// <summary>
        /// Has no try/catch, so a null window makes GetWindowRectangle throw to the caller, while
        /// failures inside FitRectangle are logged and swallowed.
        /// </summary>
        public static void Fit(Window window)
        {
            Rectangle windowRectangle = GetWindowRectangle(window);
            FitRectangle(ref windowRectangle, window.ResizeMode);
            Set(window, windowRectangle);
        }

        /// <summary>
        /// Fit current window to the screen, which window is mostly located on.
        /// </summary>
        public static void FitRectangle(ref Rectangle windowRectangle, ResizeMode resizeMode)
        {
            try
            {
                MonitorsInfo monitors = new MonitorsInfo();

                // The primary monitor is the default owner when the top-left point lies in no
                // monitor's work area, for example when the window is off-screen.
                MonitorInfo ownerMonitorInfo = monitors.PrimaryMonitorInfo();

                // Only the top-left corner picks the monitor. With work areas 0–1920 and
                // 1920–3840, a window at X=1900 that is mostly on the second monitor is still
                // fitted to the first.
                System.Drawing.Point point = new System.Drawing.Point(windowRectangle.X, windowRectangle.Y);

                for (var i = 0; i < monitors.Count; i++)
                {
                    MonitorInfo monitor = monitors.MonitorInfoByIndex(i);

                    // Monitors are checked in index order and the first match wins.
                    if (monitor.GetWorkRectScaled().Contains(point))
                    {
                        ownerMonitorInfo = monitor;
                        break;
                    }
                }

                var ownerWindowRectangle = ownerMonitorInfo.GetWorkRectScaled();

                FitRectangleExt(ref windowRectangle, resizeMode, ownerWindowRectangle);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.FitRectangle", e);
            }
        }

        /// <summary>
        /// Fit current window to another window.
        /// </summary>
        public static void FitRectangleExt(ref Rectangle windowRectangle, ResizeMode resizeMode,
            Rectangle ownerWindowRectangle, int rightGap = 0, int bottomGap = 0)
        {
            try
            {
                // Only resizable windows are shrunk to the area. NoResize and CanMinimize windows
                // keep their size, so if they are larger than the area, the right and bottom
                // clamps below push them past the left and top edges.
                if (resizeMode == ResizeMode.CanResize || resizeMode == ResizeMode.CanResizeWithGrip)
                {
                    windowRectangle.Width = Math.Min(windowRectangle.Width, ownerWindowRectangle.Width);
                    windowRectangle.Height = Math.Min(windowRectangle.Height, ownerWindowRectangle.Height);
                }

                // rightGap and bottomGap act as margins on the left and top edges here, and again
                // on the right and bottom edges below.
                windowRectangle.X = Math.Max(windowRectangle.X, ownerWindowRectangle.X + rightGap);
                windowRectangle.Y = Math.Max(windowRectangle.Y, ownerWindowRectangle.Y + bottomGap);

                // Example with area (0,0,1920,1040) and window (1800,-50,400,300): Y first becomes
                // 0, then 1800+400=2200 exceeds 1920, so X becomes 1520.
                if (windowRectangle.X + windowRectangle.Width > ownerWindowRectangle.Right - rightGap)
                {
                    windowRectangle.X = ownerWindowRectangle.Right - rightGap - windowRectangle.Width;
                }

                if (windowRectangle.Y + windowRectangle.Height > ownerWindowRectangle.Bottom - bottomGap)
                {
                    windowRectangle.Y = ownerWindowRectangle.Bottom - bottomGap - windowRectangle.Height;
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.FitRectangleExt", e);
            }
        }

        /// <summary>
        /// Re/position window to the monitor in the center.
        /// </summary>
        /// <param name="window">The window.</param>
        public static void CenterScreen(Window window)
        {
            // The null owner makes CenterRectangle use GetScreenRectangle(null), which is the
            // primary monitor's work area.
            Center(window, null);
        }

        /// <summary>
        /// Re/position window to the monitor in the center.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="monitorHandle">The monitor handle.</param>
        public static void CenterScreen(Window window, IntPtr monitorHandle)
        {
            try
            {
                Rectangle windowRectangle = GetWindowRectangle(window);
                CenterRectangle(ref windowRectangle, window.ResizeMode, monitorHandle);
                Set(window, windowRectangle);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.CenterScreen", e);
            }
        }

        /// <summary>
        /// Position window to be centered over another.
        /// </summary>
        public static void Center(Window window, Window ownerWindow)
        {
            try
            {
                Rectangle windowRectangle = GetWindowRectangle(window);
                CenterRectangle(ref windowRectangle, window.ResizeMode, ownerWindow);
                Set(window, windowRectangle);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.Center", e);
            }
        }

        /// <summary>
        /// Center the current window to another window or desktop.
        /// </summary>
        /// <param name="windowRectangle">The window rectangle.</param>
        /// <param name="resizeMode">The resize mode.</param>
        /// <param name="ownerWindow">The window, we want to center entered.</param>
        public static void CenterRectangle(ref Rectangle windowRectangle, ResizeMode resizeMode,
            Window ownerWindow)
        {
            try
            {
                // The owner's bounds are used only while it is visible; a hidden or null owner
                // centers on the primary monitor instead.
                Rectangle? screenRectangle = ownerWindow != null && ownerWindow.Visibility == Visibility.Visible
                    ? GetWindowRectangle(ownerWindow)
                    : GetScreenRectangle(null);

                // A null screen rectangle only happens after a logged error; the window then keeps
                // its position and is still fitted.
                if (screenRectangle != null)
                {
                    // Integer division. With area (0,0,1920,1040) and an 800×600 window this gives
                    // X=560 and Y=220; a window larger than the area gets a negative offset, which
                    // FitRectangle then corrects.
                    windowRectangle.X = screenRectangle.Value.Left + (screenRectangle.Value.Width - windowRectangle.Width) / 2;
                    windowRectangle.Y = screenRectangle.Value.Top + (screenRectangle.Value.Height - windowRectangle.Height) / 2;
                }

                // The monitor is chosen again from the new top-left corner, so centering over an
                // owner that spans two monitors can clamp to a different monitor than expected.
                FitRectangle(ref windowRectangle, resizeMode);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.CenterRectangle", e);
            }
        }

        /// <summary>
        /// Doubles are truncated to int. Before layout ActualWidth and ActualHeight are 0, so the
        /// requested Width and Height are used instead.
        /// </summary>
        public static Rectangle GetWindowRectangle(Window window)
        {
            var windowRectangle = new Rectangle((int)window.Left, (int)window.Top, (int)window.ActualWidth, (int)window.ActualHeight);

            if (windowRectangle.Width == 0)
            {
                windowRectangle.Width = (int)window.Width;
            }

            if (windowRectangle.Height == 0)
            {
                windowRectangle.Height = (int)window.Height;
            }

            return windowRectangle;
        }

        /// <summary>
        /// Center the current window to another window or desktop.
        /// </summary>
        /// <param name="windowRectangle">The window rectangle.</param>
        /// <param name="resizeMode">The resize mode.</param>
        /// <param name="monitorHandle">The monitor the window will be center in.</param>
        public static void CenterRectangle(ref Rectangle windowRectangle, ResizeMode resizeMode,
            IntPtr monitorHandle)
        {
            try
            {
                Rectangle? screenRectangle = null;

                // A zero handle skips the lookup and goes straight to the primary monitor's work
                // area.
                if (monitorHandle != IntPtr.Zero)
                {
                    screenRectangle = GetScreenRectangle(monitorHandle);
                }

                if (screenRectangle == null)
                {
                    screenRectangle = new MonitorsInfo().PrimaryMonitorInfo().GetWorkRectScaled();
                }

                windowRectangle.X = screenRectangle.Value.Left + (screenRectangle.Value.Width - windowRectangle.Width) / 2;

                // Unlike the Window overload, X is clamped to the left edge. A 2000-wide window on
                // a 1920-wide area computes -40 and is moved to 0, so it aligns left instead of
                // being split across both edges.
                if (windowRectangle.X < screenRectangle.Value.Left)
                {
                    windowRectangle.X = screenRectangle.Value.Left;
                }

                windowRectangle.Y = screenRectangle.Value.Top + (screenRectangle.Value.Height - windowRectangle.Height) / 2;

                if (windowRectangle.Y < screenRectangle.Value.Top)
                {
                    windowRectangle.Y = screenRectangle.Value.Top;
                }

                FitRectangle(ref windowRectangle, resizeMode);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.CenterRectangle", e);
            }
        }

        /// <summary>
        /// Writes Left, Top, Width and Height in that order; if one assignment throws, the earlier
        /// ones stay applied and the error is only logged.
        /// </summary>
        public static void Set(Window window, Rectangle windowRectangle)
        {
            try
            {
                window.Left = windowRectangle.Left;
                window.Top = windowRectangle.Top;
                window.Width = windowRectangle.Width;
                window.Height = windowRectangle.Height;
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.Set", e);
            }
        }
    }
}
