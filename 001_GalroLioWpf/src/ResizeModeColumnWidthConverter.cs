/*
 * Converts a window ResizeMode into a column width string: "*" when the window is resizable
 * (CanResize or CanResizeWithGrip), and "0" for NoResize and CanMinimize, collapsing the column.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ResizeModeColumnWidthConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ResizeMode.CanResizeWithGrip == (ResizeMode)value || ResizeMode.CanResize == (ResizeMode)value ?
                "*" :
                "0";
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
