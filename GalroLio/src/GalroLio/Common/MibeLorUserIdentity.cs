using System;
using GalroLio.CommonHelpers;

namespace GalroLio.Common
{
    /// <summary>
    /// Who a peer is: its machine's hardware id and its account's e-mail.
    /// </summary>
    [Serializable]
    public class MibeLorUserIdentity : ToAndFromString<MibeLorUserIdentity>
    {
        public string HardwareId = string.Empty;
        public string EMail = string.Empty;

        /// <summary>
        /// The peer runs the quick-support build.
        /// </summary>
        public bool IsQuickSupport;
    }
}
