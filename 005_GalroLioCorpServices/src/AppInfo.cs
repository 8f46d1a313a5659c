/*
 * Describes an installed application by its path, version and publisher. The data comes either
 * from a Windows uninstall registry key or from a macOS bundle's info.plist. Setting AppPath also
 * derives InstallationFolder, and DataExists reports whether a path was found. Both factory
 * methods return an instance even when nothing is found, so callers test DataExists rather than
 * null.
 */
using System;
using System.IO;

namespace GalroLio.CorpServices
{
    public class AppInfo
    {
        private const string ClsName = "AppInfo";
        private string _appPath;
        private string _installationFolder;
        public string Version;
        public string Publisher;

        /// <summary>
        /// Resets the public data before a registry read; assigning AppPath null also clears the
        /// installation folder through its setter.
        /// </summary>
        private void Clear()
        {
            AppPath = null;
            Version = null;
            Publisher = null;
        }

        public string AppPath
        {
            get => _appPath;
            // The folder is recomputed on every set so it never lags the path; e.g.
            // @"C:\Prog\App\app.exe" gives @"C:\Prog\App".
            set
            {
                _appPath = value;
                if (string.IsNullOrEmpty(_appPath))
                {
                    _installationFolder = null;
                    return;
                }
                _installationFolder = Path.GetDirectoryName(_appPath);
            }
        }
        public string InstallationFolder => _installationFolder;

        /// <summary>
        /// Always returns an instance; when the key is missing its fields stay null and DataExists
        /// is false.
        /// </summary>
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        public static AppInfo FromRegistry(string uninstallKey)
        {
            var ret = new AppInfo();
            ret.ReadFromRegistry(uninstallKey);
            return ret;
        }

        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        private void ReadFromRegistry(string uninstallKey)
        {
            Clear();
            // The key path is opened relative to HKEY_LOCAL_MACHINE, and a missing key comes back
            // as null rather than throwing.
            using (var appKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(uninstallKey))
            {
                if (appKey == null)
                {
                    return;
                }

                // The key's default (unnamed) value is taken as the application path; a value of a
                // non-string type becomes null through the as-cast.
                AppPath = appKey.GetValue(string.Empty) as string;
                Version = appKey.GetValue(nameof(Version)) as string;
                Publisher = appKey.GetValue(nameof(Publisher)) as string;
            }
        }

        /// <summary>
        /// Maps the key to a bundle name in /Applications. Null or empty picks the first folder
        /// whose lower-cased name ends with "online backup.app", "RD" and "RMM" (any case) map to
        /// fixed bundle names, and any other key gets ".app" appended. A missing bundle, Contents
        /// folder or info.plist, or any exception, yields an empty AppInfo.
        /// </summary>
        public static AppInfo FromPList(string appKey)
        {
            try
            {
                string appName = null;

                if (string.IsNullOrEmpty(appKey))
                {
                    foreach (var entry in Directory.EnumerateDirectories("/Applications"))
                    {
                        if (entry.ToLower().EndsWith("online backup.app"))
                        {
                            appName = Path.GetFileName(entry);
                            break;
                        }
                    }
                }
                else
                {
                    if (appKey.ToUpper() == "RD")
                    {
                        appName = "ConnectAgent.app";
                    }
                    else if (appKey.ToUpper() == "RMM")
                    {
                        appName = "RMMAgent.app";
                    }
                    else
                    {
                        appName = appKey + ".app";
                    }
                }

                if (string.IsNullOrEmpty(appName))
                {
                    return new AppInfo();
                }

                var contentsFolder = "/Applications/" + appName + "/Contents";
                if (!Directory.Exists(contentsFolder))
                {
                    return new AppInfo();
                }

                var infoPlistFile = Path.Combine(contentsFolder, "info.plist");
                if (!File.Exists(infoPlistFile))
                {
                    return new AppInfo();
                }


                var infoPlist = new GalroLio.MacOsApi.PList(infoPlistFile);
                // AppPath is the bundle folder, so InstallationFolder becomes "/Applications";
                // only the version is read from the plist and Publisher stays null on macOS.
                return new AppInfo
                {
                    AppPath = "/Applications/" + appName,
                    Version = infoPlist.GetString("Bundle version", null)
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".FromPList", ex);
                return new AppInfo();
            }
        }

        /// <summary>
        /// True whenever a path was found, whether or not a version was read.
        /// </summary>
        public bool DataExists => !string.IsNullOrEmpty(AppPath);
    }   
}
