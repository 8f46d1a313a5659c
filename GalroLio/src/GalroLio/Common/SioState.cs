namespace GalroLio.Common
{
    /// <summary>
    /// The state of a connection to the socket.io relay, from the first connect to registration;
    /// then, for the app's connections to another computer, from login to drawing its screen.
    /// </summary>
    public enum SioState
    {
        Initial,
        Offline,
        Connecting,
        Connected,
        Registering,
        Registered,
        NoValidId,
        Disconnected,
        Failed,
        NotConnected,
        Online,
        Reconnecting,
        LoggedIn,
        SioDataTransfer,
        Draw,
        CommandLine,
        Disconnecting,
        Error
    }
}
