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
    public class StartWithSpecifiedServer
    {
        public static StartWithSpecifiedServer Instance { get; } = new StartWithSpecifiedServer();

        /// <summary>
        /// The app with this server's id, its RSA public key and the request's arguments (JSON, Base64).
        /// </summary>
        public string GenerateManagedShellCommand(AccessRequestArgs args)
        {
            var app = OperatingSystem.IsMacOS()
                          ? $"open -a \"{RaConfigStatic.ProductDisplayName}\" --args"
                          : $"\"{Path.Combine(AppContext.BaseDirectory, RaConfigStatic.ConsoleExecutableName)}\"";
            var access = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(args ?? new AccessRequestArgs())));
            return $"{app} /server:{RaConfig.Instance.ServerConfig.Id} /rsakey:{RaRsaEncryptions.Instance.PublicKeyBase64()} /access:{access}";
        }
    }
}
