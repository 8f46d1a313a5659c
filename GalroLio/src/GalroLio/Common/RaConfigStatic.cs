using System;

namespace GalroLio.Common
{
    /// <summary>
    /// Fixed product facts and the names of the processes, services and local channels that the
    /// parts share.
    /// </summary>
    public static class RaConfigStatic
    {
        public const string ProductDisplayName = "GalroLio";
        public const string ProductAlias = "galrolio";
        // The macOS builds, whose updates the product-info service names by these.
        public const string MacProductAlias = ProductAlias + "-mac";
        public const string MacV2ProductAlias = ProductAlias + "-mac-v2";
        public const string MacArmProductAlias = ProductAlias + "-mac-arm";
        public const string MacArmV2ProductAlias = ProductAlias + "-mac-arm-v2";
        public const string ProductFamily = "galrolio";
        public const string ProductId = "3f1c8a52-6d0e-4b7a-9c21-5e8d7f4a2b90";
        public static readonly Version ProductVersion = typeof(RaConfigStatic).Assembly.GetName().Version;
        public const string SupportEmail = "support@vendor.example";
        public const string Website = "https://www.vendor.example";
        public const string BuyPage = Website + "/buy";

        // The service (002): Windows service name, process and assembly names.
        public const string ServiceName = "GalroLioService";
        public const string ServiceUriName = "GalroLio Service";
        public const string ServiceProcessName = "JaldaNo";
        public const string ServiceDllName = ServiceProcessName + ".dll";
        public const string ServiceStartedEventName = "galrolio-service-started";

        // The service's local channels: srv-m (main) and srv-s (server).
        public const string ServiceNetObjectsServerId = "galrolio-service";
        public const string ServiceNetObjectsMainPrefix = "m";
        public const string ServiceNetObjectsSrvPrefix = "s";

        // The desktop app (001) and the per-session screen helper (004).
        public const string ConsoleProcessName = "GalroLio.Wpf";
        public const string ConsoleExecutableName = ConsoleProcessName + ".exe";
        public const string MacUiProcessName = ProductDisplayName;
        public const string SdConsoleProcessName = "GalroLio.Sd";
        public const string SdConsoleServerId = "galrolio-sd";
        public const string SdConsoleNetMainObjectsPrefix = "d";

        public static string ProductVersionAsString() => ProductVersion?.ToString() ?? string.Empty;

        public static string BuildText() => BuildText("Build {0}");

        public static string BuildText(string format) => string.Format(format, ProductVersion);

        /// <summary>
        /// True inside a designer process (Visual Studio's XAML designer hosts the assembly).
        /// </summary>
        public static bool IsDesignTime() =>
            AppDomain.CurrentDomain.FriendlyName.StartsWith("XDesProc", StringComparison.OrdinalIgnoreCase);
    }
}
