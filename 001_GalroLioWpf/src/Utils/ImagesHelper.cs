using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GalroLio.CommonHelpers
{
    /// <summary>
    /// Image data helpers: PNG detection, cursor (.cur) headers, joining monitor snapshots.
    /// </summary>
    public static class ImagesHelper
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        public static bool IsPng(byte[] data) => data != null && data.Length >= PngSignature.Length && data.Take(PngSignature.Length).SequenceEqual(PngSignature);

        /// <summary>
        /// Turns saved icon (.ico) data into cursor (.cur) data: type 2 and the hotspot in the first entry's
        /// planes/bit-count fields (offsets 10 and 12, little-endian).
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
        /// The images side by side, each drawn at size, in one image.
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

    /// <summary>
    /// Restores the transparency of a bitmap made from an icon handle whose alpha channel was lost: every
    /// pixel other than the mask colour becomes opaque. A bitmap with alpha is left as it is.
    /// </summary>
    public class CorrectTransparency
    {
        public void Execute(Bitmap bitmap, Color maskColor)
        {
            for (var y = 0; y < bitmap.Height; y++)
                for (var x = 0; x < bitmap.Width; x++)
                    if (bitmap.GetPixel(x, y).A != 0)
                        return;
            for (var y = 0; y < bitmap.Height; y++)
                for (var x = 0; x < bitmap.Width; x++)
                {
                    var pixel = bitmap.GetPixel(x, y);
                    if (pixel.R != maskColor.R || pixel.G != maskColor.G || pixel.B != maskColor.B)
                        bitmap.SetPixel(x, y, Color.FromArgb(255, pixel));
                }
        }
    }
}
