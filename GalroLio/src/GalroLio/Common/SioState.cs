namespace GalroLio.Common
{
    /// <summary>
    /// The state of a connection to the socket.io relay, from the first connect to registration.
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
        Failed
    }
}
