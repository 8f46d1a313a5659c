/*
 * Picks the image shown for the connection. A binding passes the current mode and a state value,
 * and the image is fetched by key from the shared BaseDialog.ResourceDictionary.
 */
using System;
using System.Windows.Data;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf.Controls
{
    [System.Reflection.Obfuscation]
    public class ConnectionModePictureConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var connectionMode = (ConnectionMode)(Enum.Parse(typeof(ConnectionMode), values[0].ToString()));

            // The error state is checked first, so it overrides every mode. values[1] is unboxed
            // directly, so it must be a SioState and not its name or number.
            if ((Common.SioState)values[1] == Common.SioState.Error)
            {
                return BaseDialog.ResourceDictionary["ErrorConnectPicture"];
            }

            // AllowRemoteControl, and any mode without its own case below, keeps this default key.
            var pictureRelativeSource = "allowRemoteControlPicture";

            switch (connectionMode)
            {
                case ConnectionMode.ControlRemoteComputer:
                    pictureRelativeSource = "controlRemoteComputerPicture2";
                    break;
                case ConnectionMode.Meetings:
                    pictureRelativeSource = "OrganizeMeetingPicture";
                    break;
                default:
                    break;
            }

            return BaseDialog.ResourceDictionary[pictureRelativeSource];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("RemoteControlPictureConverter.ConvertBack");
        }
    }
}
