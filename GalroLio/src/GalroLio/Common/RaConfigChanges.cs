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
        public bool PasswordResetRequired;
        public bool AudioDspResetRequired;
        public bool ManagedOutgoingConnectionsEnabledChanged;
        public bool ManagedGuiEnabledChanged;

        public bool Any => UnattendedAccessEnabledChanged || ServerReconnectionRequired || RsaKeyUpdated ||
                           ManagedSystemConnectionConditionChanged || ManagedSystemReconnectionRequired ||
                           PasswordResetRequired || AudioDspResetRequired || ManagedOutgoingConnectionsEnabledChanged ||
                           ManagedGuiEnabledChanged;

        public bool Exist() => Any;

        /// <summary>
        /// Adds the other's changes to these.
        /// </summary>
        public void Combine(RaConfigChanges other)
        {
            if (other == null)
                return;
            UnattendedAccessEnabledChanged |= other.UnattendedAccessEnabledChanged;
            ServerReconnectionRequired |= other.ServerReconnectionRequired;
            RsaKeyUpdated |= other.RsaKeyUpdated;
            ManagedSystemConnectionConditionChanged |= other.ManagedSystemConnectionConditionChanged;
            ManagedSystemReconnectionRequired |= other.ManagedSystemReconnectionRequired;
            PasswordResetRequired |= other.PasswordResetRequired;
            AudioDspResetRequired |= other.AudioDspResetRequired;
            ManagedOutgoingConnectionsEnabledChanged |= other.ManagedOutgoingConnectionsEnabledChanged;
            ManagedGuiEnabledChanged |= other.ManagedGuiEnabledChanged;
        }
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
        private readonly string _password;
        private readonly string _audio;
        private readonly bool _managedOutgoing;
        private readonly bool _managedGui;

        public RaConfigChangesControl()
        {
            var config = RaConfig.Instance;
            _unattendedAccessEnabled = config.ServerConfig.UnattendedAccessEnabled;
            _serverConnect = config.AppConfig.ServerConnectConfig + "|" + config.ServerConfig.Id; // the relay and the id it registers
            _rsaKey = config.ServerConfig.RsaPrivateKey;
            _managedSystemConnectCondition = config.ManagedSystemConnectCondition;
            _managedConnect = config.AppConfig.ManagedConfig.ConnectConfig + "|" + config.ManagedSystemConfig.ProviderId;
            _password = PasswordOf(config);
            _audio = AudioOf(config);
            _managedOutgoing = config.ManagedSystemConfig.AllowOutgoingConnections;
            _managedGui = config.ManagedSystemConfig.AllowGui;
        }

        // The PIN's length and lifetime: a change makes a new PIN.
        private static string PasswordOf(RaConfig config) =>
            $"{config.ServerConfig.Password.Length}|{config.ServerConfig.Password.Lifetime}|{config.ServerConfig.Password.LifetimeUnits}";

        private static string AudioOf(RaConfig config) => Newtonsoft.Json.JsonConvert.SerializeObject(config.AudioConfig);

        public RaConfigChanges GetChanges()
        {
            var config = RaConfig.Instance;
            return new RaConfigChanges
            {
                UnattendedAccessEnabledChanged = _unattendedAccessEnabled != config.ServerConfig.UnattendedAccessEnabled,
                ServerReconnectionRequired = _serverConnect != config.AppConfig.ServerConnectConfig + "|" + config.ServerConfig.Id,
                RsaKeyUpdated = _rsaKey != config.ServerConfig.RsaPrivateKey,
                ManagedSystemConnectionConditionChanged = _managedSystemConnectCondition != config.ManagedSystemConnectCondition,
                ManagedSystemReconnectionRequired = _managedConnect != config.AppConfig.ManagedConfig.ConnectConfig + "|" + config.ManagedSystemConfig.ProviderId,
                PasswordResetRequired = _password != PasswordOf(config),
                AudioDspResetRequired = _audio != AudioOf(config),
                ManagedOutgoingConnectionsEnabledChanged = _managedOutgoing != config.ManagedSystemConfig.AllowOutgoingConnections,
                ManagedGuiEnabledChanged = _managedGui != config.ManagedSystemConfig.AllowGui
            };
        }
    }
}
