using System;
using GalroLio.CommonHelpers;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// The managed-system provider on whose behalf a client connects: who it is, what its
    /// configuration lets the client do, and the invoke token that the service issued for the request.
    /// </summary>
    [Serializable]
    public class ProviderInfo : ToAndFromString<ProviderInfo>
    {
        public string ProviderId = string.Empty;
        public string ClientName = string.Empty;
        public string AdminEMail = string.Empty;
        public ProviderConfig Config = new ProviderConfig();
        public string InvokeToken;

        [JsonIgnore]
        public bool IsSet => !string.IsNullOrEmpty(ProviderId);

        public string DisplayClientName() => string.IsNullOrEmpty(ClientName) ? AdminEMail : ClientName;
    }

    [Serializable]
    public class ProviderConfig
    {
        public bool JoinSessionWithoutConfirmation;
    }
}
