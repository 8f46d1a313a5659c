using System.Security.Cryptography;

namespace GalroLio.Common
{
    /// <summary>
    /// The app's state over its run: how it was started, the switch of roles with a peer, and why
    /// it closes.
    /// </summary>
    public partial class AppState
    {
        /// <summary>
        /// Started by the service for an unattended session: it attaches to the service's engine.
        /// </summary>
        public bool AutoStart { get; set; }

        public bool AppShutdownInProgress { get; set; }
        public bool AppRestartRequested { get; set; }
        public bool SystemEndSessionRequested { get; set; }
        public bool AppShutdownExternalRequestIsActive { get; set; }
        public bool ServiceStartProcessingRequested { get; set; }
        public bool WindowsSessionModificationsOnAppShutdownEnabled { get; set; }

        /// <summary>
        /// The app exits once its last connection ends.
        /// </summary>
        public bool AppShutdownRequestIsActive { get; private set; }

        public void ActivateAppShutdownRequest() => AppShutdownRequestIsActive = true;

        /// <summary>
        /// The licence dialogs are shown to a user at the desktop, not to an unattended start.
        /// </summary>
        public bool LicenseDialogsEnabled() => !AutoStart && !OnSecureDesktop;

        public void OnAppShutdown()
        {
            AppShutdownInProgress = true;
            SwitchRoles.ClientToHost.Reset();
            SwitchRoles.HostToClient.Reset();
        }

        public SwitchRolesState SwitchRoles { get; } = new SwitchRolesState();

        public class SwitchRolesState
        {
            /// <summary>
            /// This viewer agreed to be the host: its former server connects back with Password.
            /// </summary>
            public ClientToHostState ClientToHost { get; } = new ClientToHostState();

            /// <summary>
            /// This host agreed to be the viewer: it connects to its former client's server.
            /// </summary>
            public HostToClientState HostToClient { get; } = new HostToClientState();
        }

        public class ClientToHostState
        {
            public bool InProgress { get; private set; }
            public string ClientId { get; private set; }
            public string Password { get; private set; }

            public void Set(string clientId)
            {
                ClientId = clientId;
                Password = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
                InProgress = true;
            }

            public void Reset()
            {
                InProgress = false;
                ClientId = Password = null;
            }
        }

        public class HostToClientState
        {
            public bool InProgress { get; private set; }
            public string ServerId { get; private set; }
            public string RsaPublicKeyBase64 { get; private set; }
            public string ClientId { get; private set; }

            public string Password { get; set; }

            public void Set(string serverId, string rsaPublicKeyBase64, string clientId)
            {
                ServerId = serverId;
                RsaPublicKeyBase64 = rsaPublicKeyBase64;
                ClientId = clientId;
                InProgress = true;
            }

            public void Reset()
            {
                InProgress = false;
                ServerId = RsaPublicKeyBase64 = ClientId = Password = null;
            }
        }
    }
}
