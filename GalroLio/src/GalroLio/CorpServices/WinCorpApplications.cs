using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace GalroLio.CorpServices
{
    /// <summary>
    /// The managed applications as Windows registers them: each under the uninstall key
    /// ManagedAppsInstallRegistryKey with the application's suffix ("" for the backup application,
    /// "RMM" for the RMM agent).
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class WinCorpApplications : CorpApplicationsBase, ICorpApplications
    {
        public WinCorpApplications() : base("WinCorpApplications")
        {
        }

        public string GetBackupLogsFolder(out string errorMessage)
        {
            errorMessage = null;
            var providerId = CorpOsObjects.Storage.GetBackupProviderIdExt();
            if (!GetManagedAppInfo(string.Empty).DataExists || string.IsNullOrEmpty(providerId))
            {
                return null;
            }
            var logsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Online Backup", providerId, "logs");
            return Directory.Exists(logsFolder) ? logsFolder : null;
        }

        protected override AppInfo GetManagedAppInfo(string uninstallKeySuffix)
        {
            return AppInfo.FromRegistry(CorpDataConst.ManagedAppsInstallRegistryKey + uninstallKeySuffix);
        }

        protected override bool RunApp(AppInfo appInfo, List<string> args, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var psi = new ProcessStartInfo(appInfo.AppPath);
                args.ForEach(psi.ArgumentList.Add);
                Logger.Debug($"{ClsName}.RunApp: {appInfo.AppPath}");
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.RunApp", ex);
                errorMessage = ex.Message;
            }
            return string.IsNullOrEmpty(errorMessage);
        }
    }
}
