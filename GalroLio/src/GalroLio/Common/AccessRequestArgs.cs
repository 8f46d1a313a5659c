using System;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// The arguments of a managed access request: for which provider, and whether as a command line.
    /// </summary>
    [Serializable]
    public class AccessRequestArgs
    {
        public ProviderInfo ProviderInfo = new ProviderInfo();
        public CommandLineMode CommandLineMode = new CommandLineMode();

        public static AccessRequestArgs FromArgs(string arguments) =>
            (string.IsNullOrEmpty(arguments) ? null : JsonConvert.DeserializeObject<AccessRequestArgs>(arguments)) ?? new AccessRequestArgs();
    }
}
