namespace GalroLio.Common
{
    /// <summary>
    /// Features that a peer's version may support. The V* members stand for everything that the
    /// named version brought.
    /// </summary>
    public enum VersionFeatures
    {
        V2_3_1_6838,
        V2_9_0_19453,
        V5_8_0_4,
        Chat,
        FileTransferManagement,
        SetScreenResolution,
        ToggleBitmapQuality,
        UseDwmApiForWindowRectInWindowsClient,
        CtrlAltDelInRemoteDesktopWindow,
        OsPasswordBox,
        SendOsPassword,
        UnattendedAccessLoggedOnUsersExt,
        ForceJoinSessionModeOsCheck,
        TwoFactorAuthentication,
        SwitchRolesGeneral
    }
}
