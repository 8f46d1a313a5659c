namespace GalroLio.Common
{
    /// <summary>
    /// The product flavour this build is: standalone (neither managed nor quick support).
    /// </summary>
    public static class GalroLioConfig
    {
        public static bool IsManaged => false;
        public static bool IsQuickSupport => false;

        /// <summary>
        /// Whether a managed build's account sets the options (the options pages are then closed).
        /// </summary>
        public static bool ManagedSettingsMode => IsManaged;

        public static bool IsNotQuickSupport => !IsQuickSupport;

        /// <summary>
        /// This standalone build joined to a managed account (the account then sets its limits).
        /// </summary>
        public static bool IsStandaloneRunAsManaged => !IsManaged && RaConfig.Instance.ManagedSystemConfig.IsActive;
    }
}
