using System;
using GalroLio.Server;

namespace GalroLio.Common
{
    /// <summary>
    /// A session between this app and a partner machine, as the connection lists show it.
    /// </summary>
    [Serializable]
    public abstract class RaConnection
    {
        /// <summary>The client's id at the relay (this side's, for an outgoing connection).</summary>
        public string ClientId;
        public SioState State;
        public bool ControlEnabled;
        public ClientControlState ControlState;
        /// <summary>Set when no other client may join the session.</summary>
        public bool Exclusive;
        public UnattendedParameters Unattended = new UnattendedParameters();
        public RaChannelInfo ChannelInfo = new RaChannelInfo();
        public RaAudioParameters Audio = new RaAudioParameters();

        public abstract string GetPartnerDisplayComputerName();
        public abstract SioServerIdentity GetPartnerIdentity();

        /// <summary>The channel the session's data goes over.</summary>
        [Serializable]
        public class RaChannelInfo
        {
            public RaChannelType Type;
        }

        [Serializable]
        public class UnattendedParameters
        {
            public bool IsSet;
            public bool RequestControl;
            public CommandLineMode CommandLineMode = new CommandLineMode();
            public UnattendedJoinSessionMode JoinSessionMode = new UnattendedJoinSessionMode();
            /// <summary>What the server does with its user's session when this unattended client leaves.</summary>
            public UnattendedAccessDisconnect.Mode DisconnectMode = UnattendedAccessDisconnect.Mode.Undefined;
        }
    }
}
