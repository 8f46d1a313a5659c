// Stand-in for the app's GDI wrappers in GalroLio.WinApi (WinApiGraphics: GetIconInfo and
// CreateIconIndirect; WinScreenSnapshot, the GDI screen capture of a monitor), which are not in
// the sources. System.Drawing does the same work: the cursor keeps the icon's own hot spot (a
// Win32 cursor can't be built here), and the snapshot copies the monitor's rectangle from the
// screen.
using System;
using System.Drawing;
using GalroLio.Common;
using GalroLio.CommonHelpers.SystemInfo;

namespace GalroLio.WinApi
{
    public static class WinApiGraphics
    {
        /// <summary>
        /// ICONINFO's fields that the callers set; Handle is the icon it was read from.
        /// </summary>
        public struct IconInfo
        {
            public bool FIcon;
            public int XHotspot;
            public int YHotspot;
            public IntPtr Handle;
        }

        public static bool GetIconInfo(IntPtr hIcon, out IconInfo iconInfo)
        {
            iconInfo = new IconInfo { FIcon = true, Handle = hIcon };
            return hIcon != IntPtr.Zero;
        }

        /// <summary>
        /// The icon the info was read from.
        /// </summary>
        public static IntPtr CreateIconIndirect(ref IconInfo iconInfo) => iconInfo.Handle;
    }

    /// <summary>
    /// A picture of one monitor.
    /// </summary>
    public class WinScreenSnapshot
    {
        private readonly int _monitorIndex;
        private readonly BitmapSizeMode _sizeMode;
        private Bitmap _image;

        public WinScreenSnapshot(int monitorIndex, BitmapQualityMode qualityMode, BitmapSizeMode sizeMode, object windowInfo, object parameters)
        {
            _monitorIndex = monitorIndex;
            _sizeMode = sizeMode;
        }

        public void Create(object parameters)
        {
            var rect = new MonitorsInfo().MonitorInfoByIndex(_monitorIndex).ScreenRect;
            using var full = new Bitmap(rect.Width, rect.Height);
            using (var graphics = Graphics.FromImage(full))
                graphics.CopyFromScreen(rect.Location, Point.Empty, rect.Size);
            var scale = (int)_sizeMode / 100.0;
            _image = new Bitmap(full, (int)(rect.Width * scale), (int)(rect.Height * scale));
        }

        public Image GetActualImage() => _image;

        public void Terminate()
        {
            _image = null;
        }
    }
}
