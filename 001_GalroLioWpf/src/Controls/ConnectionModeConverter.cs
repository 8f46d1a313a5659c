/*
 * Sets the opacity of the three connection-mode buttons. A binding passes the current connection
 * mode and a button's name. The button that matches the active mode gets 1, and every other case
 * gets 0.5. Both values are read through their string forms.
 */
using GalroLio.Wpf.ViewModel;
using System;
using System.Windows.Data;

namespace GalroLio.Wpf.Controls
{
    [System.Reflection.Obfuscation]
    public class ConnectionModeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Enum.Parse throws if the text names no ConnectionMode member, so values[0] must be a
            // mode, its name or its number.
            var connectionMode = (ConnectionMode)(Enum.Parse(typeof(ConnectionMode), values[0].ToString()));
            var controlName = values[1].ToString();
            double opacity = 0.5;

            // Unlisted names, and listed buttons whose mode is not active, fall through to 0.5.
            // For example, buttonOrganizeMeeting while ControlRemoteComputer is active gives 0.5.
            switch (controlName)
            {
                case "buttonControlRemoteComputer":
                    if (connectionMode == ConnectionMode.ControlRemoteComputer)
                    {
                        return 1;
                    }
                    break;
                case "buttonAllowRemoteControl":
                    if (connectionMode == ConnectionMode.AllowRemoteControl)
                    {
                        return 1;
                    }
                    break;
                case "buttonOrganizeMeeting":
                    if (connectionMode == ConnectionMode.Meetings)
                    {
                        return 1;
                    }
                    break;  
                default:
                    break;

            }

            return opacity;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("ConnectionModeConverter.ConvertBack");
        }
    }
}
