namespace GalroLio.Common
{
    /// <summary>
    /// The managed-system account this machine belongs to.
    /// </summary>
    public class ManagedSystemConfig
    {
        public string ProviderId { get; set; }
        public string Login { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// What the account lets the app do: show its windows, connect to other computers.
        /// </summary>
        public bool AllowGui { get; set; } = true;
        public bool AllowOutgoingConnections { get; set; } = true;

        /// <summary>
        /// Which managed settings were imported last (their source and modification time).
        /// </summary>
        public SettingsServiceDataConfig SettingsServiceData { get; set; }

        public ManagedSystem.MsConnectResponse.MsAccountType AccountType { get; set; }

        /// <summary>
        /// Joins the machine to an account (active while it has an owner) or, with no owner, leaves it.
        /// </summary>
        public void Init(string login, System.Guid? ownerId, ManagedSystem.MsConnectResponse.MsAccountType accountType, string accountName, string adminEMail)
        {
            Login = login;
            ProviderId = ownerId?.ToString();
            IsActive = ownerId.HasValue;
            AccountType = accountType;
        }
    }

    public class SettingsServiceDataConfig
    {
        public string LastModified { get; set; }
        public string SourceName { get; set; }
    }

    public static class RaManagedSystemConfig
    {
        public const string BuildType = "standalone";
    }
}
