namespace GalroLio.Common
{
    public static class UnattendedAccessDisconnect
    {
        /// <summary>
        /// What happens to the user's session when an unattended connection ends, and the state the
        /// console was found in.
        /// </summary>
        public enum Mode
        {
            Undefined = -1,
            None = 0,
            Default,
            DisconnectViewer,
            HardwareReset,
            Lost,
            Hidden,
            Locked,
            Unlocked
        }

        /// <summary>
        /// The modes the options offer: the one found at the app's start, none, or the OS's default
        /// handling (the service's ProcessDisconnectMode).
        /// </summary>
        public static System.Collections.Generic.List<Mode> ModesList() =>
            new System.Collections.Generic.List<Mode> { Mode.Undefined, Mode.None, Mode.Default };

        public static string GetModeDsc(Mode mode) => mode switch
        {
            Mode.Undefined => "As the session was found",
            Mode.None => "Leave the session as it is",
            Mode.Default => "Lock the session or switch to the login window",
            _ => mode.ToString()
        };
    }
}
