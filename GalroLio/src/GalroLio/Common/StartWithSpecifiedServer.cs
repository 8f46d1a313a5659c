using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// Starting the app so that it connects straight to a given server: the managed system asks the
    /// service for the shell command that does it for this machine.
    /// </summary>
    public class StartWithSpecifiedServer : StartWithParameter
    {
        public static StartWithSpecifiedServer Instance { get; } = new StartWithSpecifiedServer();

        public string ServerId;
        public string RsaPublicKeyBase64;
        public string ComputerName;
        public AccessRequestArgs AccessRequestArgs = new AccessRequestArgs();

        /// <summary>
        /// Asked for by the managed system (its provider in the access arguments).
        /// </summary>
        public bool IsManaged => AccessRequestArgs.ProviderInfo?.IsSet == true;
        public bool IsMbsEndpoint => IsManaged;

        /// <summary>
        /// Without access arguments: a plain connection, not an unattended one.
        /// </summary>
        public bool IsGeneralAccess { get; private set; }

        public bool RequestControl => AccessRequestArgs.CommandLineMode?.IsSet != true;

        /// <summary>
        /// "/server:id /rsakey:key /access:args /name:computer", as GenerateManagedShellCommand makes it.
        /// </summary>
        public void InitFromCommandLineArgs(string[] args)
        {
            Clear();
            string access = null;
            foreach (var arg in args ?? Array.Empty<string>())
            {
                var colon = arg.IndexOf(':');
                if (colon < 0)
                    continue;
                var value = arg.Substring(colon + 1);
                switch (arg.Substring(0, colon).ToLowerInvariant())
                {
                    case "/server": ServerId = value; break;
                    case "/rsakey": RsaPublicKeyBase64 = value; break;
                    case "/access": access = value; break;
                    case "/name": ComputerName = value; break;
                }
            }
            IsGeneralAccess = access == null;
            AccessRequestArgs = AccessRequestArgs.FromArgs(access == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(access)));
            Initialized = RaServerConfig.IsValidId(ServerId);
        }

        public override void InitFromString(string text) => InitFromCommandLineArgs(text?.Split(' ', StringSplitOptions.RemoveEmptyEntries));

        public override void Clear()
        {
            base.Clear();
            ServerId = RsaPublicKeyBase64 = ComputerName = null;
            AccessRequestArgs = new AccessRequestArgs();
        }

        /// <summary>
        /// The app with this server's id, its RSA public key and the request's arguments (JSON, Base64).
        /// </summary>
        public string GenerateManagedShellCommand(AccessRequestArgs args)
        {
            var app = OperatingSystem.IsMacOS()
                          ? $"open -a \"{RaConfigStatic.ProductDisplayName}\" --args"
                          : $"\"{Path.Combine(AppContext.BaseDirectory, RaConfigStatic.ConsoleExecutableName)}\"";
            var access = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(args ?? new AccessRequestArgs())));
            return $"{app} /server:{RaConfig.Instance.ServerConfig.Id} /rsakey:{RaConfig.Instance.ServerConfig.GetRsaPublicKeyBase64(false)} /access:{access}";
        }
    }
}
