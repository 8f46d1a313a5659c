// Stand-in for the registry-hive helper: maps the hive number that srv-m clients send to the
// 64-bit view of that hive. The registry exists on Windows only; elsewhere the callers don't
// reach it.
using System.Runtime.Versioning;
using Microsoft.Win32;

namespace GalroLio.CommonHelpers.WinApi
{
    public static class AltHRegistryKey
    {
        public enum Key : byte
        {
            ClassesRoot,
            CurrentUser,
            LocalMachine,
            Users,
            CurrentConfig
        }

        [SupportedOSPlatform("windows")]
        public static RegistryKey Transform(Key key) => RegistryKey.OpenBaseKey(key switch
        {
            Key.ClassesRoot => RegistryHive.ClassesRoot,
            Key.CurrentUser => RegistryHive.CurrentUser,
            Key.Users => RegistryHive.Users,
            Key.CurrentConfig => RegistryHive.CurrentConfig,
            _ => RegistryHive.LocalMachine
        }, RegistryView.Registry64);
    }
}
