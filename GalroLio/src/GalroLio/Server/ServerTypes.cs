using System;
using GalroLio.Common;
using GalroLio.CommonHelpers;

namespace GalroLio.Server
{
    public enum RaClientDisconnectReasonCode
    {
        Unknown,
        ByServer,
        SystemSleepMode,
        SystemShutdown,
        WinSessionTerminationOrCtrlAltDelPressed,
        OsRestart,
        DisconnectedByUser
    }

    /// <summary>
    /// Direct: the invited side connects to this machine; Inverted: this machine connects to it.
    /// </summary>
    public enum InvitationDirection : byte
    {
        NotApplicable,
        Direct,
        Inverted
    }

    public enum ScreenState : byte
    {
        Unknown,
        Normal,
        Locked,
        Secure
    }

    /// <summary>
    /// How long an invitation stays valid.
    /// </summary>
    [Serializable]
    public class RaInvitationLifetime : ToAndFromString<RaInvitationLifetime>
    {
        /// <summary>
        /// From now to the start (none: at once).
        /// </summary>
        public TimeInterval StartInterval = new TimeInterval();
        public TimeInterval LifetimeInterval = new TimeInterval();
    }

    /// <summary>
    /// The id and password under which the engine is registered with the relay.
    /// </summary>
    [Serializable]
    public class SioServerIdentity : ToAndFromString<SioServerIdentity>
    {
        public ServerCredentials Credentials = new ServerCredentials();
        public string RsaPublicKeyBase64;
        public string RsaPublicKey;
        public RaSystemInfo SystemInfo = new RaSystemInfo();
        public RaVersionInfo VersionInfo = new RaVersionInfo();
        public MibeLorUserIdentity MibeLorUserIdentity = new MibeLorUserIdentity();
    }

    /// <summary>
    /// A window that the screen capture is limited to.
    /// </summary>
    [Serializable]
    public class WindowInfoBase : ToAndFromString<WindowInfoBase>
    {
        public long Handle;
        public string Title;
    }

    [Serializable]
    public class ExternalNotification : ToAndFromString<ExternalNotification>
    {
        public string Type;
        public string Text;
    }

    /// <summary>
    /// What the app asked to happen to the Windows session when the screen operations stop.
    /// </summary>
    [Serializable]
    public class StopScreenOperationsParameters : ToAndFromString<StopScreenOperationsParameters>
    {
        public bool WindowsSessionModificationsOnAppShutdownEnabled;

        public void Reset()
        {
            WindowsSessionModificationsOnAppShutdownEnabled = false;
        }

        public void CopyTo(StopScreenOperationsParameters target)
        {
            target.WindowsSessionModificationsOnAppShutdownEnabled = WindowsSessionModificationsOnAppShutdownEnabled;
        }
    }
}
