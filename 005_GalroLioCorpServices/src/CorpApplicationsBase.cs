/*
 * Shared launcher logic for the platform-specific application classes. Subclasses supply how an
 * installed app is found and started, and this base decides which app to look up and which
 * arguments to pass.
 */
using System;
using System.Collections.Generic;

namespace GalroLio.CorpServices
{
    public abstract class CorpApplicationsBase
    {
        protected readonly string ClsName;

        protected abstract AppInfo GetManagedAppInfo(string uninstallKeySuffix);
        
        protected abstract bool RunApp(AppInfo appInfo, List<string> args, out string errorMessage);

        protected CorpApplicationsBase(string clsName)
        {
            ClsName = clsName;
        }

        /// <summary>
        /// Looks up the backup app with an empty suffix and fails with a fixed message when it is
        /// not installed.
        /// </summary>
        public bool RunManagedBackup(string adminId, out string errorMessage)
        {
            var appInfo = GetManagedAppInfo(string.Empty);
            if (appInfo == null || !appInfo.DataExists)
            {
                errorMessage = "cannot find the installed backup application";
                return false;
            }
            var args = new List<string>();
            if (!string.IsNullOrEmpty(adminId) && OperatingSystem.IsWindows())
            {
                // The token is passed only on Windows with a non-empty adminId and a version that
                // parses to at least 7.8.3; e.g. "7.8.2" or an unparsable version gets no
                // arguments, "7.10" gets them.
                if (Version.TryParse(appInfo.Version, out var backupVersion) && backupVersion >= new Version(7, 8, 3))
                {
                    args.Add("-admintoken");
                    args.Add(adminId);
                }
            }
            return RunApp(appInfo, args, out errorMessage);
        }

        /// <summary>
        /// Reads DataExists directly, so GetManagedAppInfo must not return null here; a null suffix
        /// selects the backup app the same way an empty one does.
        /// </summary>
        public List<string> GetInstalledManagedApps()
        {
            var ret = new List<string>();
            if (GetManagedAppInfo("RMM").DataExists)
            {
                ret.Add("RMMAgent");
            }

            if (GetManagedAppInfo(null).DataExists)
            {
                ret.Add("Online-backup");
            }

            return ret;
        }
    }
}
