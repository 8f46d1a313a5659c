/*
 * Turns enum values into localized display strings taken from Resources. Each ToString overload
 * switches on the value and returns string.Empty for any value it does not list. The
 * SysCmdApplication overload is the exception: it hands the value to SysCmdApplicationInfo.GetDsc.
 * The RaChannelType overload can fall back to a general label instead of an empty string.
 */
using GalroLio.Common;
using GalroLio.DirectConnection;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.Utils
{
    public class RaConvert
    {
        /// <summary>
        /// displaySio matters only for values other than the three listed. For example, Sio with
        /// displaySio true still gives strDirectInternet, while an unlisted value gives strGeneral
        /// instead of an empty string.
        /// </summary>
        public static string ToString(RaChannelType value, bool displaySio = false)
        {
            switch (value)
            {
                case RaChannelType.Sio:
                    return Resources.strDirectInternet;

                case RaChannelType.Network:
                    return Resources.strDirectLAN;

                case RaChannelType.WebRtc:
                    return Resources.strDirectWebRtc;
            }

            if (displaySio)
            {
                return Resources.strGeneral;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps each of the six listed control states to its own resource string; any other state
        /// yields string.Empty.
        /// </summary>
        public static string ToString(ClientControlState value)
        {
            switch (value)
            {
                case Common.ClientControlState.Connecting:
                    return Resources.strStateClientControlStateConnectionInProgress;

                case Common.ClientControlState.Controlled:
                    return Resources.strStateClientControlStateFullControl;

                case Common.ClientControlState.ViewOnly:
                    return Resources.strStateClientControlStateViewOnly;

                case ClientControlState.ConnectionPaused:
                    return Resources.strStateClientControlStateConnectionPaused;

                case ClientControlState.ClientCommandLine:
                    return Resources.strStateClientCommandLineAccess;

                case Common.ClientControlState.Disconnected:
                    return Resources.strStateClientControlStateDisconnected;
            }

            return string.Empty;
        }

        /// <summary>
        /// No local mapping here; the description comes entirely from SysCmdApplicationInfo.GetDsc.
        /// </summary>
        public static string ToString(SysCmdApplication value)
        {
            return SysCmdApplicationInfo.GetDsc(value);
        }

        /// <summary>
        /// Only the single-window and separate-windows modes have labels; any other mode yields
        /// string.Empty.
        /// </summary>
        public static string ToString(MultiMonitorMode value)
        {
            switch (value)
            {
                case MultiMonitorMode.AllMonitorsOnSingleWindow:
                    return Resources.mnuMultipleMonitorsInOneWindow;

                case MultiMonitorMode.AllMonitorsOnMultipleWindows:
                    return Resources.mnuMultipleMonitorsInSeparateWindows;
            }

            return string.Empty;
        }

        /// <summary>
        /// The four Mac variants all collapse to the same macOS label, so the result cannot tell
        /// them apart.
        /// </summary>
        public static string ToString(RaSystemId value)
        {
            switch (value)
            {
                case RaSystemId.Unknown:
                    return Resources.strUnknownOs;

                case RaSystemId.Win:
                    return Resources.strWindows;

                case RaSystemId.Unix:
                    return Resources.strUnix;

                case RaSystemId.Mac:
                case RaSystemId.MacTight:
                case RaSystemId.MacUnix:
                case RaSystemId.MacUnixTight:
                    return Resources.strMacOs;

                case RaSystemId.iOS:
                    return Resources.strIos;

                case RaSystemId.Android:
                    return Resources.strAndroid;

                case RaSystemId.BrowserSession:
                    return Resources.strWebBrowser;
            }

            return string.Empty;
        }
    }
}
