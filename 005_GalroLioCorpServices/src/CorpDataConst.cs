/*
 * Registry key paths, CLSID strings and the macOS preferences plist path used by the storage and
 * application classes; only GetSpecialParametersRegistryKeyName builds a path at run time.
 */
namespace GalroLio.CorpServices
{
    public class CorpDataConst
    {
        public const string WindowsAppsUninstallRegistryKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";
        public const string RegistryClsId = @"{06A0E2A6-801E-41D9-8579-31305F8D075E}";
        public const string Msp360CommonRegistryKey = @"Software\SYLERIO\MBS";
        public const string ManagedBackupRegistryKey = @"Software\Online Backup";
        public const string BackupRegistryClsIdNoBrackets = @"BA3D137D-C8B4-4e54-BAD8-35BC178821D9";
        public const string BackupRegistryClsId = @"{BA3D137D-C8B4-4e54-BAD8-35BC178821D9}";
        /// <summary>
        /// Built by constant concatenation, so it always carries the braced form of the CLSID.
        /// </summary>
        public const string BackupRegistryPath = @"Software\Classes\CLSID\" + BackupRegistryClsId;

        /// <summary>
        /// Appends modeId and then groupId as subkeys, each only when non-empty; e.g. ("m", null)
        /// gives the base CLSID key plus @"\m", and two empty arguments give the base key alone.
        /// </summary>
        public static string GetSpecialParametersRegistryKeyName(string modeId, string groupId)
        {
            var regKeyName = @"Software\Classes\CLSID\" + RegistryClsId;
            if (!string.IsNullOrEmpty(modeId))
            {
                regKeyName += @"\" + modeId;
            }

            if (!string.IsNullOrEmpty(groupId))
            {
                regKeyName += @"\" + groupId;
            }

            return regKeyName;
        }

        /// <summary>
        /// The doubled braces in the interpolated verbatim string emit literal braces around the
        /// GUID.
        /// </summary>
        public static string InstallRegistryKey = @$"{WindowsAppsUninstallRegistryKey}\{{42DB2568-ABAC-497A-8F47-05F9E3A7BA18}}";
        public static string ManagedAppsInstallRegistryKey = @$"{WindowsAppsUninstallRegistryKey}\{{07BCB989-197A-4E3D-852D-DE8363860401}}";
        public static string Msp360ConnectRegistryKey = @$"{Msp360CommonRegistryKey}\Connect";
        /// <summary>
        /// Same value as BackupRegistryPath; HardwareId uses it as the name of its update mutex.
        /// </summary>
        public static string HidRegistryPath = BackupRegistryPath;
        public static string Msp360PList = @"/Library/Preferences/com.sylerio.plist";
    }
}
