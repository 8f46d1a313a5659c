namespace GalroLio.Common
{
    /// <summary>
    /// The preset of the viewer's quality dialog; CustomSettings is the user's own pair.
    /// </summary>
    public enum ConfigBitmapQualityMode
    {
        BestQuality,
        BestPerfomance,
        LowestTraffic,
        CustomSettings
    }

    public enum CheckForUpdateState
    {
        NotStarted,
        InProgress,
        Succeeded,
        Failed
    }

    public static class RaMessageBoxConstants
    {
        public enum Image
        {
            None,
            Information,
            Warning,
            Error
        }
    }

    /// <summary>
    /// Whether a dialog completes by itself, and after how long (RunAtOnce: at once).
    /// </summary>
    public class AutoCompleteParams
    {
        public const int DefaultTimeoutMs = 30_000;

        public static readonly AutoCompleteParams NotSet = new AutoCompleteParams(false, 0);
        public static readonly AutoCompleteParams Default = new AutoCompleteParams(true, DefaultTimeoutMs);
        public static readonly AutoCompleteParams RunAtOnce = new AutoCompleteParams(true, 0);

        public bool IsSet { get; }
        public int TimeoutMs { get; }

        public AutoCompleteParams(bool isSet, int timeoutMs)
        {
            IsSet = isSet;
            TimeoutMs = timeoutMs;
        }
    }

    /// <summary>
    /// What the licence allows: contacts in the address book (and computers remembered).
    /// </summary>
    public static class RaLicensedConfig
    {
        public const int FreeAddressBookMaxItems = 10;
        public const int ProAddressBookMaxItems = 25;

        public static int AddressBookMaxItems => RaLicense.Instance.IsProMode ? ProAddressBookMaxItems : FreeAddressBookMaxItems;
    }

    /// <summary>
    /// The product's name as the licence makes it: free, trial or licensed.
    /// </summary>
    public static class RaLicenseDependantConfigStatic
    {
        public static string ProductDisplayNameStandaloneLicensed => RaConfigStatic.ProductDisplayName + " Pro";

        public static string ProductDisplayNameWithLicense
        {
            get
            {
                var license = RaLicense.Instance;
                if (license.IsLicensed)
                    return ProductDisplayNameStandaloneLicensed;
                return license.IsTrial ? RaConfigStatic.ProductDisplayName + " Pro (trial)" : RaConfigStatic.ProductDisplayName + " Free";
            }
        }

        public static string ProductDisplayNameForAboutWindow => ProductDisplayNameWithLicense;
    }
}
