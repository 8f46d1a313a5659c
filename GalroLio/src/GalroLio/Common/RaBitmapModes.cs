using System.Collections.Generic;

namespace GalroLio.Common
{
    /// <summary>
    /// How the screen picture is encoded.
    /// </summary>
    public enum BitmapQualityMode : byte
    {
        Old,
        HighQuality,
        LimitSize,
        Lossless,
        HardwareJpegSse41
    }

    /// <summary>
    /// A picture quality with its description.
    /// </summary>
    public class RaBitmapQuality
    {
        public BitmapQualityMode Mode { get; }

        public string Dsc => GetDsc(Mode);

        public RaBitmapQuality(BitmapQualityMode mode)
        {
            Mode = mode;
        }

        public static string GetDsc(BitmapQualityMode mode) => mode switch
        {
            BitmapQualityMode.Old => "Best performance",
            BitmapQualityMode.HighQuality => "High quality",
            BitmapQualityMode.LimitSize => "Best quality, limited size",
            BitmapQualityMode.Lossless => "Lossless",
            BitmapQualityMode.HardwareJpegSse41 => "Lowest traffic (JPEG, SSE4.1)",
            _ => mode.ToString()
        };

        /// <summary>
        /// The qualities a side of that version encodes: Old and HighQuality always; LimitSize, Lossless
        /// and, with withHardwareModes, HardwareJpegSse41 from version 2.9 on.
        /// </summary>
        public static List<BitmapQualityMode> GetValidModes(bool withHardwareModes, RaVersionInfo versionInfo)
        {
            var modes = new List<BitmapQualityMode> { BitmapQualityMode.Old, BitmapQualityMode.HighQuality };
            if (versionInfo == null || !versionInfo.Supports(VersionFeatures.V2_9_0_19453))
                return modes;
            modes.Add(BitmapQualityMode.LimitSize);
            modes.Add(BitmapQualityMode.Lossless);
            if (withHardwareModes)
                modes.Add(BitmapQualityMode.HardwareJpegSse41);
            return modes;
        }
    }

    /// <summary>
    /// The picture's size in percent of the screen's.
    /// </summary>
    public enum BitmapSizeMode : byte
    {
        Size75 = 75,
        Size100 = 100
    }

    public class RaBitmapSize
    {
        public BitmapSizeMode Mode { get; }

        public string Dsc => $"{(int)Mode}%";

        public RaBitmapSize(BitmapSizeMode mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// A coordinate on the scaled picture as a coordinate on the screen.
        /// </summary>
        public static int DescaleValue(int value, BitmapSizeMode mode) => value * 100 / (int)mode;

        /// <summary>
        /// A coordinate on the screen as a coordinate on the scaled picture.
        /// </summary>
        public static int ScaleValue(int value, BitmapSizeMode mode) => value * (int)mode / 100;
    }

    /// <summary>
    /// A quality and size pair; equal when both modes are.
    /// </summary>
    public class BitmapMode
    {
        public BitmapQualityMode QualityMode { get; set; }
        public BitmapSizeMode SizeMode { get; set; }

        public BitmapMode(BitmapQualityMode qualityMode, BitmapSizeMode sizeMode)
        {
            QualityMode = qualityMode;
            SizeMode = sizeMode;
        }

        /// <summary>
        /// Whether the pair suits a monitor of that size: LimitSize only while the scaled picture stays
        /// within 1920x1200 pixels; the other qualities always.
        /// </summary>
        public bool IsValidForSize(System.Drawing.Size monitorSize) =>
            QualityMode != BitmapQualityMode.LimitSize ||
            (long)RaBitmapSize.ScaleValue(monitorSize.Width, SizeMode) * RaBitmapSize.ScaleValue(monitorSize.Height, SizeMode) <= 1920L * 1200;

        public override bool Equals(object obj) => obj is BitmapMode other && other.QualityMode == QualityMode && other.SizeMode == SizeMode;

        public override int GetHashCode() => System.HashCode.Combine(QualityMode, SizeMode);
    }
}
