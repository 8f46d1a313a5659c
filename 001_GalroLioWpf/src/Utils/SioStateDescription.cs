using GalroLio.Common;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.Utils
{
    /// <summary>
    /// The viewer's status text for an outgoing connection's state; empty while the remote screen is drawn.
    /// </summary>
    public static class SioStateDescription
    {
        public static string ClientStateDescription(SioState state) => state switch
        {
            SioState.Initial or SioState.Connecting => Resources.strStateClientConnectionInProgress,
            SioState.Connected or SioState.Online => Resources.strStateClientConnected,
            SioState.Registering => Resources.strStateClientLoginInProgress,
            SioState.Registered => Resources.strStateClientRegistered,
            SioState.LoggedIn => Resources.strStateClientLoggedIn,
            SioState.SioDataTransfer => Resources.strStateClientStarted,
            SioState.Reconnecting => Resources.strStateClientConnectionRetry,
            SioState.CommandLine => Resources.strStateClientCommandLineAccessStarted,
            SioState.Draw => string.Empty,
            _ => Resources.strStateDisconnected
        };
    }
}
