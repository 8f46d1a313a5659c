namespace GalroLio.Common
{
    /// <summary>
    /// Where the service connects: the relay that unattended access registers with, and the managed
    /// system (MBS). Both point at this machine until set otherwise.
    /// </summary>
    public class AppConfig
    {
        public ConnectConfig ServerConnectConfig { get; set; } = new ConnectConfig { Port = 3000 };
        public ManagedConfig ManagedConfig { get; set; } = new ManagedConfig();
    }

    public class ManagedConfig
    {
        public ConnectConfig ConnectConfig { get; set; } = new ConnectConfig { Port = 3001 };
    }

    public class ConnectConfig
    {
        public string Host { get; set; } = "localhost";
        public int Port { get; set; }
        public bool UseSsl { get; set; }
        public int TimeoutSeconds { get; set; } = 20;

        public override string ToString() => $"{(UseSsl ? "https" : "http")}://{Host}:{Port}";
    }

    public class AppFeaturesConfig
    {
        public UpdateConfig UpdateConfig { get; set; } = new UpdateConfig();

        // The main window and the tray icon.
        public bool StartMinimized { get; set; }
        public bool MinimizeToSysTray { get; set; }
        public bool CloseToSysTray { get; set; }

        /// <summary>
        /// Ask before a viewer window is closed from its system menu.
        /// </summary>
        public bool ClientWindowSysCloseWarning { get; set; } = true;
    }

    public class UpdateConfig
    {
        public bool ModeAuto { get; set; } = true;
        public bool IsDebug { get; set; }
    }
}
