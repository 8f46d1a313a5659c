using System;

namespace GalroLio.Common
{
    /// <summary>
    /// Fixed product facts.
    /// </summary>
    public static class RaConfigStatic
    {
        public const string ProductDisplayName = "GalroLio";
        public const string ProductAlias = "galrolio";
        public const string ProductFamily = "galrolio";
        public const string ProductId = "3f1c8a52-6d0e-4b7a-9c21-5e8d7f4a2b90";
        public static readonly Version ProductVersion = typeof(RaConfigStatic).Assembly.GetName().Version;
        public const string SupportEmail = "support@vendor.example";
    }
}
