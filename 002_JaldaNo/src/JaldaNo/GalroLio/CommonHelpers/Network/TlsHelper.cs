using System.Net;

namespace GalroLio.CommonHelpers.Network
{
    public static class TlsHelper
    {
        /// <summary>
        /// Lets the web requests of this process use every TLS version that the system offers from 1.2 on.
        /// </summary>
        public static void EnableAllTls()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
        }
    }
}
