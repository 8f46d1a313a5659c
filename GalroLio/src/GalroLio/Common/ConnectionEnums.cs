namespace GalroLio.Common
{
    /// <summary>
    /// What a connected client may do on this computer, or what this app may do on the remote one.
    /// </summary>
    public enum ClientControlState
    {
        Disconnected,
        Connecting,
        ConnectionPaused,
        ViewOnly,
        Controlled,
        FullControl,
        CommandLine,
        ClientCommandLine
    }

    /// <summary>
    /// Which secret a client logs in with: the session PIN, a custom password, a 2FA code, or the
    /// machine's own secret (a managed system).
    /// </summary>
    public enum PasswordType
    {
        RandomPin,
        CustomPasswords,
        AuthCode,
        MachineSecret
    }

    /// <summary>
    /// The way a connection's data goes: through the relay, directly over the network, or WebRTC.
    /// </summary>
    public enum RaChannelType
    {
        None,
        Sio,
        Network,
        WebRtc
    }
}
