using System;
using System.IO;
using GalroLio.Common;
using Microsoft.Win32;

namespace JaldaNo
{
    /// <summary>
    /// Whether the app starts by itself at user logon: on Windows the app's value under the
    /// machine's Run key; elsewhere the app's launch agent runs unless a "no autostart" mark lies in
    /// the run folder.
    /// </summary>
    public class RaAutoStart
    {
        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        public static RaAutoStart Instance { get; } = new RaAutoStart();

        private static string OffMarkFile() => Path.Combine(RaFolders.RunPath(), "autostart-off");

        public bool IsSet()
        {
            if (OperatingSystem.IsWindows())
            {
                using var key = Registry.LocalMachine.OpenSubKey(RunKey);
                return key?.GetValue(RaConfigStatic.ProductDisplayName) != null;
            }
            return !File.Exists(OffMarkFile());
        }

        public void Update(bool enabled)
        {
            if (OperatingSystem.IsWindows())
            {
                using var key = Registry.LocalMachine.CreateSubKey(RunKey);
                if (enabled)
                    key.SetValue(RaConfigStatic.ProductDisplayName,
                        $"\"{Path.Combine(AppContext.BaseDirectory, RaConfigStatic.ConsoleExecutableName)}\" auto");
                else
                    key.DeleteValue(RaConfigStatic.ProductDisplayName, false);
                return;
            }
            if (enabled)
                File.Delete(OffMarkFile());
            else
                File.WriteAllText(OffMarkFile(), string.Empty);
        }
    }
}
