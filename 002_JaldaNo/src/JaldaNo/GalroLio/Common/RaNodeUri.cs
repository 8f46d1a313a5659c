using System;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;

namespace GalroLio.Common
{
    /// <summary>
    /// The address of a relay or MBS node: a host name, or an IP address when one is known, with its
    /// port and scheme.
    /// </summary>
    public class RaNodeUri
    {
        public AddressFamily AddressFamily;
        public string Host;
        public string Ip;
        public string Port;
        public bool UseSsl;

        public RaNodeUri(AddressFamily addressFamily, string host, string ip, string port, bool useSsl)
        {
            AddressFamily = addressFamily;
            Host = host;
            Ip = ip;
            Port = port;
            UseSsl = useSsl;
        }

        public override string ToString()
        {
            var host = string.IsNullOrEmpty(Ip) ? Host : Ip;
            if (AddressFamily == AddressFamily.InterNetworkV6 || (IPAddress.TryParse(host, out var address) && address.AddressFamily == AddressFamily.InterNetworkV6))
                host = $"[{host}]";
            return $"{(UseSsl ? "https" : "http")}://{host}{(string.IsNullOrEmpty(Port) ? string.Empty : ":" + Port)}/";
        }
    }

    /// <summary>
    /// The node that the relay assigns to a registered service ("location" in its answer): the service
    /// reconnects there from then on.
    /// </summary>
    public class RaNodeLocation
    {
        public string Host;
        public string Port;
        public bool UseSsl;

        public RaNodeLocation(JObject location)
        {
            if (location == null) return;
            Host = (string)location["host"];
            Port = (string)location["port"];
            UseSsl = (bool?)location["ssl"] ?? false;
        }

        public bool IsValid() => !string.IsNullOrEmpty(Host);

        /// <summary>
        /// A node given by its public IP takes the configured host name instead, which its certificate
        /// is made out to.
        /// </summary>
        public void RenamePublicIp(string hostName)
        {
            if (!string.IsNullOrEmpty(hostName) && IPAddress.TryParse(Host, out _))
                Host = hostName;
        }

        public RaNodeUri ToNodeUri() => new RaNodeUri(AddressFamily.Unknown, Host, null, Port, UseSsl);

        public override string ToString() => ToNodeUri().ToString();
    }
}
