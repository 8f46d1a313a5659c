// Stand-in for the app's GDI wrappers in GalroLio.WinApi (WinApiGraphics: GetIconInfo and
// CreateIconIndirect, user32's own calls; WinScreenSnapshot, the GDI screen capture of a monitor),
// which are not in the sources. System.Drawing does the snapshot: it copies the monitor's
// rectangle from the screen.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using GalroLio.Common;
using GalroLio.CommonHelpers.SystemInfo;

namespace GalroLio.WinApi
{
    public static class WinApiGraphics
    {
        /// <summary>
        /// ICONINFO: GetIconInfo makes the mask and colour bitmaps, which the caller deletes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct IconInfo
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool FIcon;
            public int XHotspot;
            public int YHotspot;
            public IntPtr HbmMask;
            public IntPtr HbmColor;
        }

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetIconInfo(IntPtr hIcon, out IconInfo iconInfo);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr CreateIconIndirect(ref IconInfo iconInfo);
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
