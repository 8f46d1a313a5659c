using System;

namespace JaldaNo
{
    /// <summary>
    /// What the service is going through (shutdown, uninstall) and when it last took a managed
    /// access request.
    /// </summary>
    public class ServiceState
    {
        public static ServiceState Instance { get; } = new ServiceState();

        public volatile bool OsShutdownInProgress;
        public volatile bool UninstallInProgress;
        public DateTime LastManagedAccessRequestTime;
    }
}
