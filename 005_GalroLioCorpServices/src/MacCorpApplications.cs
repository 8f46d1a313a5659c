/*
 * macOS version of the application hooks: apps are located through bundle plists and started with
 * the "open" command. GetBackupLogsFolder uses the installed backup bundle and the owner id stored
 * inside it to find that owner's log folder.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GalroLio.CorpServices
{
    public class MacCorpApplications : CorpApplicationsBase, ICorpApplications
    {
        public MacCorpApplications() : base("MacCorpApplications")
        {
        }

        /// <summary>
        /// When the app, its owner id or the logs folder is missing it returns null and leaves
        /// errorMessage null.
        /// </summary>
        public string GetBackupLogsFolder(out string errorMessage)
        {
            errorMessage = null;

            var appInfo = GetManagedAppInfo(string.Empty);
            if (appInfo == null || !appInfo.DataExists)
            {
                return null;
            }

            var providerId = MacBackupUtils.GetBackupProviderIdExt();
            if (string.IsNullOrEmpty(providerId))
            {
                return null;
            }

            var logsFolder = MacBackupUtils.BackupOwnerLogPath(providerId);
            if (!Directory.Exists(logsFolder))
            {
                return null;
            }

            return logsFolder;
        }
        
        protected override AppInfo GetManagedAppInfo(string uninstallKeySuffix)
        {
            return AppInfo.FromPList(uninstallKeySuffix);
        }

        /// <summary>
        /// Runs "open -a &lt;bundle path&gt;" and ignores args, which the base class never fills on
        /// macOS. Success means Process.Start did not throw; otherwise errorMessage holds the
        /// exception text.
        /// </summary>
        protected override bool RunApp(AppInfo appInfo, List<string> args, out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = "open";
                psi.ArgumentList.Add("-a");
                psi.ArgumentList.Add(appInfo.AppPath);
                Logger.Debug($"{ClsName}.RunApp: {appInfo.AppPath}");
                System.Diagnostics.Process.Start(psi);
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
