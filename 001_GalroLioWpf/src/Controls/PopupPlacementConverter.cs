/*
 * Converts a popup's placement into a one-letter direction code for bindings, one way only.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace GalroLio.Wpf.Controls
{
    [System.Reflection.Obfuscation]
    public class PopupPlacementConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return "D";
            // Unboxing throws if the value is not a PlacementMode, for example if it is the
            // placement's name as a string.
            PlacementMode direction = (PlacementMode)value;
            switch (direction)
            {
                case PlacementMode.Bottom:
                    return "U";
                case PlacementMode.Left:
                    return "R";
                case PlacementMode.Right:
                    return "L";
                // Top, Center, Mouse and every other unlisted mode give "D", as a null value does.
                default:
                    return "D";
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
