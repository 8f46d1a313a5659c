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
        public SioState State;
        public bool ControlEnabled;
        public ClientControlState ControlState;
        /// <summary>Set when no other client may join the session.</summary>
        public bool Exclusive;
        public UnattendedParameters Unattended = new UnattendedParameters();

        public abstract string GetPartnerDisplayComputerName();
        public abstract SioServerIdentity GetPartnerIdentity();

        [Serializable]
        public class UnattendedParameters
        {
            public bool IsSet;
            public bool RequestControl;
            public CommandLineMode CommandLineMode = new CommandLineMode();
            public UnattendedJoinSessionMode JoinSessionMode = new UnattendedJoinSessionMode();
        }
    }
}
