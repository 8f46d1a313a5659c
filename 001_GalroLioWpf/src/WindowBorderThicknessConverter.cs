/*
 * Converts a WindowStyle into a border width: the integer 1 for borderless windows
 * (WindowStyle.None) and 0 for every other style; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WindowBorderThicknessConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (WindowStyle)value == WindowStyle.None ? 1 : 0;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
