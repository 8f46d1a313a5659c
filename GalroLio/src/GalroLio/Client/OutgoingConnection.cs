using System;
using GalroLio.Common;
using GalroLio.Server;

namespace GalroLio.Client
{
    /// <summary>
    /// A viewer session to a remote server: what the user asked for (server id, invitation, unattended
    /// parameters) and what the engine reports back (state, the server's identity and screen).
    /// </summary>
    [Serializable]
    public class OutgoingConnection : RaConnection
    {
        public SioState PreviousState;
        public SioServerIdentity ServerIdentity = new SioServerIdentity();
        public ClientIdentity Identity = new ClientIdentity();
        public Invitation Invitation;
        public ScreenConfig ServerScreenConfig = new ScreenConfig();
        public bool IsManaged;
        public bool IsMbsEndpoint;
        /// <summary>The first client of the server's session (the others see it as an alien connection).</summary>
        public bool IsPrimary;
        public bool OnSecureDesktop;
        public bool SendCtrlAltDelIsAlwaysEnabled;
        public bool WebRtcMediaChannelsInUse;
        public string DisconnectReason;
        public bool SessionTerminatedManually;
        public bool RatingEnabled;
        public bool Rated;

        /// <summary>
        /// The server's computer name, or its id while the name isn't known.
        /// </summary>
        public string DisplayComputerName()
        {
            var name = ServerIdentity.SystemInfo?.ComputerName;
            return string.IsNullOrEmpty(name) ? ServerIdentity.Credentials.Id : name;
        }

        public override string GetPartnerDisplayComputerName() => DisplayComputerName();

        public override SioServerIdentity GetPartnerIdentity() => ServerIdentity;

        [Serializable]
        public class ClientIdentity
        {
            public ProviderInfo ProviderInfo;
        }
    }

    /// <summary>
    /// Another client of the same remote session (meetings, shared sessions).
    /// </summary>
    [Serializable]
    public class AlienConnection
    {
        public string ClientId;
        public string ComputerName;
        public string UserName;
        /// <summary>The presenter's (server's) own entry.</summary>
        public bool IsServer;
        public bool CanHear;
        public bool CanSpeak;
    }
}
