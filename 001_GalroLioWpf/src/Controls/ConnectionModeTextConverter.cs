/*
 * Turns a connection mode into its localized menu caption from the application resources. It works
 * for one-way bindings only, since ConvertBack throws.
 */
using GalroLio.Wpf.ViewModel;
using System;
using System.Windows.Data;

namespace GalroLio.Wpf.Controls
{
    [System.Reflection.Obfuscation]
    public class ConnectionModeTextConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is parsed from its string form, so the enum, its name or its number is
            // accepted. Text that names no member makes Enum.Parse throw.
            switch ((ConnectionMode)(Enum.Parse(typeof(ConnectionMode), value.ToString())))
            {
                case ConnectionMode.AllowRemoteControl:
                    return Properties.Resources.strAllowRemoteControl_Menu;
                case ConnectionMode.ControlRemoteComputer:
                    return Properties.Resources.strControlRemoteComputer_Menu;
                case ConnectionMode.Meetings:
                    return Properties.Resources.strControlMyMeetings_Menu;
                // A numeric value outside the named members parses without error and lands here,
                // which gives an empty caption.
                default:
                    return string.Empty;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
