using GalroLio.CorpServices;

namespace GalroLio.Common
{
    /// <summary>
    /// What one side of a relay connection says about itself: system, version and user identity.
    /// </summary>
    public class RaSioIdentity
    {
        public RaSystemInfo SystemInfo;
        public RaVersionInfo VersionInfo;
        public MibeLorUserIdentity MibeLorUserIdentity;

        /// <summary>
        /// With current, this machine's system, this build's version, the hardware id and the managed
        /// account's login.
        /// </summary>
        public RaSioIdentity(bool current)
        {
            SystemInfo = new RaSystemInfo(current);
            VersionInfo = new RaVersionInfo(current);
            MibeLorUserIdentity = new MibeLorUserIdentity();
            if (!current) return;
            MibeLorUserIdentity.HardwareId = HardwareId.GetValue();
            MibeLorUserIdentity.EMail = RaConfig.Instance.ManagedSystemConfig.Login ?? string.Empty;
        }
    }

    /// <summary>
    /// What the service learns about a client from its unattended or command-line request.
    /// </summary>
    public class SioClientIdentity
    {
        public RaSystemInfo SystemInfo;
        public RaVersionInfo VersionInfo;
        public MibeLorUserIdentity MibeLorUserIdentity;
        public ProviderInfo ProviderInfo;

        /// <summary>
        /// A managed client must bring the invoke token that the service issued with its request.
        /// </summary>
        public RaConnectionErrorCode ValidateManagedInvokeTokenExistence() =>
            string.IsNullOrEmpty(ProviderInfo?.InvokeToken) ? RaConnectionErrorCode.ManagedInvokeTokenNotFound : RaConnectionErrorCode.NoError;

        /// <summary>
        /// The provider configuration that counts is the one the service stored with the token, not
        /// the one the client sent; an unknown token leaves the defaults.
        /// </summary>
        public void ValidateManagedInvokeTokenConfig(System.Func<string, ProviderConfig> validate)
        {
            ProviderInfo.Config = validate(ProviderInfo.InvokeToken) ?? new ProviderConfig();
        }
    }
}
