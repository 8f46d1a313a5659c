/*
 * Converts a Visibility into a grid column width string: any value other than Visible gives "*" so
 * the column takes the remaining space, while Visible fixes it at "413".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ResizeModeColumn1WidthConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a Visibility throws an InvalidCastException here, which is not
            // caught.
            return (Visibility)value != Visibility.Visible ? "*" : "413";
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
