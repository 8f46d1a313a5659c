using System;
using GalroLio.CommonHelpers;

namespace GalroLio.Common
{
    /// <summary>
    /// A client connected to this machine's engine, as the app shows it.
    /// </summary>
    [Serializable]
    public class IncomingConnection : ToAndFromString<IncomingConnection>
    {
        public string ClientId;
        public string ComputerName;
        public bool ControlEnabled;

        /// <summary>
        /// Set when the client already came in by another channel and was confirmed there.
        /// </summary>
        public bool DuplicatesPreviousOne;

        public UnattendedInfo Unattended = new UnattendedInfo();

        [Serializable]
        public class UnattendedInfo
        {
            public UnattendedJoinSessionMode JoinSessionMode = new UnattendedJoinSessionMode();
        }
    }
}
