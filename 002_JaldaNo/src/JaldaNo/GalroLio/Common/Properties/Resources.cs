namespace GalroLio.Common.Properties
{
    /// <summary>
    /// The service's user-facing strings.
    /// </summary>
    public static class Resources
    {
        public static string strRegError_Unspecified => "unspecified registration error";

        public static string strServiceRegistrationFailed => "Service registration failed: {0}";
    }
}
