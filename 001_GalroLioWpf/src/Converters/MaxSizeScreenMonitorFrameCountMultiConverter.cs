/*
 * Multi-value converter that returns the width each frame may take: the total width divided by the
 * frame count times a margin factor given as the converter parameter. Missing values, unparsable
 * values or a zero width fall back to 260.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GalroLio.Wpf.Converters
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class MaxSizeScreenMonitorFrameCountMultiConverter : IMultiValueConverter
    {
        private const string ClsName = "MaxSizeScreenMonitorFrameCountMultiConverter";

        /// <summary>
        /// values[0] is the count, parsed as int; values[1] is the width, parsed as double with the
        /// current culture, while the parameter uses the invariant culture. Example: width 1200,
        /// count 4 and parameter "1.5" give 1200 / 6 = 200. A count of 0 gives positive infinity
        /// for a positive width, because the division is done in double.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int def = 260;
            if ((values == null) || (values.Length < 2))
            {
                string str = values == null ? "values == null" : "values.Length=" + values.Length;
                Logger.Error("Error on MaxSizeScreenMonitorFrameCountMultiConverter: " + str);
                return def;
            }

            double width;
            if (!double.TryParse(values[1]?.ToString(), out width))
            {
                string str = values[1] == null ? "values[1] == null" : "values[1]=" + values[1]?.ToString();
                Logger.Error("Error on  MaxSizeScreenMonitorFrameCountMultiConverter: not Parse to Double - allWidth : " + str);
                return def;
            }
            if (width == 0)
            {
                Logger.Error("Error on  MaxSizeScreenMonitorFrameCountMultiConverter: allWidth = 0");
                return def;
            }

            int count;
            if (!int.TryParse(values[0]?.ToString(), out count))
            {
                string str = values[0] == null ? "values[0] == null" : "values[0]=" + values[0]?.ToString();
                Logger.Error("Error on  MaxSizeScreenMonitorFrameCountMultiConverter: not Parse to int - Count : " + str);
                return def;
            }

            double widthMargin = double.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
            return width / (count * widthMargin);
        }

        public object[] ConvertBack(object value,
            Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("MaxSizeScreenMonitorFrameCountMultiConverter.ConvertBack");
        }
    }
}
