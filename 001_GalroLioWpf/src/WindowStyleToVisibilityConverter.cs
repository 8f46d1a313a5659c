/*
 * Maps WindowStyle.None to Visible and every other style to Collapsed, the same borderless
 * condition under which BaseDialog_OnMouseDown handles dragging; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class WindowStyleToVisibilityConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (WindowStyle)value == WindowStyle.None ? Visibility.Visible : Visibility.Collapsed;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
