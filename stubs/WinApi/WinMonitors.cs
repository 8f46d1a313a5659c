// Stand-in for GalroLio.WinApi.WinMonitors/WinApiMonitors, the app's wrapper of MonitorFromWindow,
// MonitorFromPoint and GetMonitorInfo, which is not in the sources. Windows Forms' Screen tells
// which monitor holds a window or a point; the monitor is then looked up in MonitorsInfo by its
// rectangle, and the primary one stands in for a window or point off every monitor.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GalroLio.CommonHelpers.SystemInfo;

namespace GalroLio.WinApi
{
    public static class WinApiMonitors
    {
        public enum MonitorFromPointFlags : uint
        {
            MONITOR_DEFAULTTONULL = 0,
            MONITOR_DEFAULTTOPRIMARY = 1,
            MONITOR_DEFAULTTONEAREST = 2
        }
    }

    public static class WinMonitors
    {
        public static MonitorInfo MonitorInfoFromWindow(IntPtr hWnd, WinApiMonitors.MonitorFromPointFlags flags = WinApiMonitors.MonitorFromPointFlags.MONITOR_DEFAULTTONEAREST) =>
            FromScreen(hWnd == IntPtr.Zero ? null : Screen.FromHandle(hWnd), flags);

        public static MonitorInfo MonitorInfoFromPoint(int x, int y, WinApiMonitors.MonitorFromPointFlags flags)
        {
            var point = new Point(x, y);
            var screen = Screen.AllScreens.FirstOrDefault(s => s.Bounds.Contains(point));
            if (screen == null && flags == WinApiMonitors.MonitorFromPointFlags.MONITOR_DEFAULTTONEAREST)
                screen = Screen.FromPoint(point);
            return FromScreen(screen, flags);
        }

        /// <summary>
        /// The monitor whose handle (MonitorInfo.WinHandle) this is; null for none.
        /// </summary>
        public static MonitorInfo MonitorInfoFromHandle(IntPtr hMonitor)
        {
            var monitors = new MonitorsInfo();
            return Enumerable.Range(0, monitors.Count).Select(monitors.MonitorInfoByIndex).FirstOrDefault(m => m.WinHandle == hMonitor);
        }

        private static MonitorInfo FromScreen(Screen screen, WinApiMonitors.MonitorFromPointFlags flags)
        {
            var monitors = new MonitorsInfo();
            var found = screen == null ? null : Enumerable.Range(0, monitors.Count).Select(monitors.MonitorInfoByIndex).FirstOrDefault(m => m.ScreenRect == screen.Bounds);
            if (found != null || flags == WinApiMonitors.MonitorFromPointFlags.MONITOR_DEFAULTTONULL)
                return found;
            return monitors.PrimaryMonitorInfo();
        }
    }
}
