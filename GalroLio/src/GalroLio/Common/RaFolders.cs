using System;
using System.IO;

namespace GalroLio.Common
{
    /// <summary>
    /// The product's machine-wide folders: settings, sync objects, run marks, the service's and the
    /// session helpers' channel files.
    /// </summary>
    public static class RaFolders
    {
        public static string DataPath()
        {
            var root = OperatingSystem.IsMacOS()
                ? "/Library/Application Support"
                : Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.DoNotVerify);
            return Path.Combine(root, RaConfigStatic.ProductFamily);
        }

        public static string SyncPath() => Path.Combine(DataPath(), "sync");

        public static string RunPath() => Path.Combine(DataPath(), "run");

        public static string ServicePath() => Path.Combine(DataPath(), "srv");

        public static string SdPath() => Path.Combine(DataPath(), "sd");

        /// <summary>
        /// The watch path of the UI's launch agent: writing into it makes launchd start the UI.
        /// </summary>
        public static string UiMacStartPath() => Path.Combine(DataPath(), "ui-start");

        /// <summary>
        /// Creates the folders; the channel folders are open to every user so that session
        /// processes reach the service.
        /// </summary>
        public static void Init()
        {
            Directory.CreateDirectory(DataPath());
            foreach (var path in new[] { SyncPath(), RunPath(), ServicePath(), SdPath(), UiMacStartPath() })
            {
                Directory.CreateDirectory(path);
                if (!OperatingSystem.IsWindows())
                    File.SetUnixFileMode(path, (UnixFileMode)Convert.ToInt32("777", 8));
            }
        }
    }
}
