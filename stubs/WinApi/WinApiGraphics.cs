// Stand-in for the app's GDI wrappers in GalroLio.WinApi (WinApiGraphics: GetIconInfo and
// CreateIconIndirect; WinScreenSnapshot, the GDI screen capture of a monitor; ImagesHelper and
// CorrectTransparency), which are not in the sources. System.Drawing does the same work: the
// cursor keeps the icon's own hot spot (a Win32 cursor can't be built here), the snapshot copies
// the monitor's rectangle from the screen, and the byte and pixel work is plain code.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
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

    public static class ImagesHelper
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        public static bool IsPng(byte[] data) => data != null && data.Length >= PngSignature.Length && data.Take(PngSignature.Length).SequenceEqual(PngSignature);

        /// <summary>
        /// Turns the ICO file data (as Icon.Save writes it) into a cursor file: type 2, and the hot
        /// spot in the first image's entry (offsets 10 and 12, little-endian words).
        /// </summary>
        public static void SetCursorHeader(byte[] data, Point hotSpot)
        {
            data[2] = 2;
            data[10] = (byte)hotSpot.X;
            data[11] = (byte)(hotSpot.X >> 8);
            data[12] = (byte)hotSpot.Y;
            data[13] = (byte)(hotSpot.Y >> 8);
        }

        /// <summary>
        /// The images side by side, each drawn at size.
        /// </summary>
        public static Image Join(List<Image> images, Size size)
        {
            var result = new Bitmap(size.Width * images.Count, size.Height);
            using var graphics = Graphics.FromImage(result);
            for (var i = 0; i < images.Count; i++)
                graphics.DrawImage(images[i], i * size.Width, 0, size.Width, size.Height);
            return result;
        }
    }

    public class CorrectTransparency
    {
        /// <summary>
        /// The pixels of that colour become transparent (what an icon's mask made of them).
        /// </summary>
        public void Execute(Bitmap bitmap, Color transparentColor) => bitmap.MakeTransparent(transparentColor);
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
