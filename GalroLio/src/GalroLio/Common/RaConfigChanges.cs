namespace GalroLio.Common
{
    /// <summary>
    /// What a settings change means to the parts that follow RaConfig.
    /// </summary>
    public class RaConfigChanges
    {
        public bool UnattendedAccessEnabledChanged;
        public bool ServerReconnectionRequired;
        public bool RsaKeyUpdated;
        public bool ManagedSystemConnectionConditionChanged;
        public bool ManagedSystemReconnectionRequired;

        public bool Any => UnattendedAccessEnabledChanged || ServerReconnectionRequired || RsaKeyUpdated ||
                           ManagedSystemConnectionConditionChanged || ManagedSystemReconnectionRequired;
    }

    /// <summary>
    /// Takes the settings that the changes depend on when created; GetChanges compares them with the
    /// current ones.
    /// </summary>
    public class RaConfigChangesControl
    {
        private readonly bool _unattendedAccessEnabled;
        private readonly string _serverConnect;
        private readonly string _rsaKey;
        private readonly bool _managedSystemConnectCondition;
        private readonly string _managedConnect;

        public RaConfigChangesControl()
        {
            var config = RaConfig.Instance;
            _unattendedAccessEnabled = config.ServerConfig.UnattendedAccessEnabled;
            _serverConnect = config.AppConfig.ServerConnectConfig.ToString();
            _rsaKey = config.ServerConfig.RsaPrivateKey;
            _managedSystemConnectCondition = config.ManagedSystemConnectCondition;
            _managedConnect = config.AppConfig.ManagedConfig.ConnectConfig + "|" + config.ManagedSystemConfig.ProviderId;
        }

        public RaConfigChanges GetChanges()
        {
            var config = RaConfig.Instance;
            return new RaConfigChanges
            {
                UnattendedAccessEnabledChanged = _unattendedAccessEnabled != config.ServerConfig.UnattendedAccessEnabled,
                ServerReconnectionRequired = _serverConnect != config.AppConfig.ServerConnectConfig.ToString(),
                RsaKeyUpdated = _rsaKey != config.ServerConfig.RsaPrivateKey,
                ManagedSystemConnectionConditionChanged = _managedSystemConnectCondition != config.ManagedSystemConnectCondition,
                ManagedSystemReconnectionRequired = _managedConnect != config.AppConfig.ManagedConfig.ConnectConfig + "|" + config.ManagedSystemConfig.ProviderId
            };
        }
    }
}
