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
    }

    public static class RaManagedSystemConfig
    {
        public const string BuildType = "standalone";
    }
}
