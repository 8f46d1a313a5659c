using System;
using GalroLio.CommonHelpers;
using GalroLio.Server;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// A client connected to this machine's engine, as the app shows it. It travels as its JSON
    /// (ToString, FromString) over srv-s.
    /// </summary>
    [Serializable]
    public class IncomingConnection : RaConnection
    {
        public string ComputerName;

        /// <summary>
        /// Set when the client already came in by another channel and was confirmed there.
        /// </summary>
        public bool DuplicatesPreviousOne;

        /// <summary>
        /// Asked for by the managed system.
        /// </summary>
        public bool IsManaged;

        /// <summary>
        /// The invitation or meeting the client came with (none: an empty one).
        /// </summary>
        public Invitation Invitation = new Invitation();

        /// <summary>
        /// What the client says about itself: its system, version and user identity.
        /// </summary>
        public SioServerIdentity ClientIdentity = new SioServerIdentity();

        public string DisplayComputerName() => string.IsNullOrEmpty(ComputerName) ? ClientId : ComputerName;

        public override string GetPartnerDisplayComputerName() => DisplayComputerName();

        public override SioServerIdentity GetPartnerIdentity() => ClientIdentity;

        public override string ToString() => JsonConvert.SerializeObject(this);

        public static IncomingConnection FromString(string text) => ToAndFromString<IncomingConnection>.FromString(text);
    }
}
