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
    }
}
