/*
 * Lists this machine's IPv4 addresses as dotted strings. It resolves the machine's own host name
 * through DNS and keeps only the InterNetwork entries.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace GalroLio.CorpServices.Activation
{
    public class NetworkHelper
    {
        private const string ClsName = nameof(NetworkHelper);

        static public List<string> GetInternalIpAddresses()
        {
            List<string> addresses = new List<string>();
            // A DNS failure is logged and gives an empty list instead of an exception, so callers
            // get a list back in every case.
            try
            {
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
                foreach ( IPAddress ip in host.AddressList )
                {
                    if ( ip.AddressFamily == AddressFamily.InterNetwork )
                    {
                        addresses.Add(ip.ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error($"{ClsName}.GetInternalIpAddresses", ex);
            }

            return addresses;
        }
    }
}
