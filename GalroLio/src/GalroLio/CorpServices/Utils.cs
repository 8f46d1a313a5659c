using System;
using System.Diagnostics;
using System.Globalization;

namespace GalroLio.CorpServices
{
    /// <summary>
    /// Text forms of sizes, durations and file versions for the feedback report.
    /// </summary>
    public static class Utils
    {
        private static readonly string[] _units = { "B", "KB", "MB", "GB", "TB", "PB" };

        /// <summary>
        /// 1536 gives "1.5 KB".
        /// </summary>
        public static string FormatBytes(ulong bytes)
        {
            double value = bytes;
            int unit = 0;
            while (value >= 1024 && unit < _units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString("0.##", CultureInfo.InvariantCulture) + " " + _units[unit];
        }

        /// <summary>
        /// Days, then h:mm:ss.fff, e.g. "1.02:03:04.005".
        /// </summary>
        public static string FormatMilliseconds(TimeSpan time)
        {
            return time.ToString(@"d\.hh\:mm\:ss\.fff", CultureInfo.InvariantCulture);
        }

        public static string FormatAssemblyVersion(FileVersionInfo info)
        {
            return string.IsNullOrEmpty(info.FileVersion) ? "(no version)" : info.FileVersion;
        }
    }
}
