using System;
using Microsoft.Win32;

namespace GalroLio.CorpServices
{
    /// <summary>
    /// The corp data in the Windows registry (HKLM): provider id and session id under
    /// Msp360CommonRegistryKey, the HID and its timestamp under HidRegistryPath, and the backup
    /// application's HID and credentials for an owner under ManagedBackupRegistryKey\{ownerId}.
    /// </summary>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class WinCorpDataStorage : ICorpDataStorage
    {
        private const string ProviderIdValue = "ProviderID";
        private const string SessionIdValue = "SessionId";
        private const string HidValue = "id";
        private const string HidTimestampValue = "timestamp";
        private const string BackupHidValue = "HID";
        private const string BackupLoginValue = "Login";
        private const string BackupPasswordValue = "Initial Password";

        private static string Read(string key, string name)
        {
            try
            {
                using var regKey = Registry.LocalMachine.OpenSubKey(key);
                return regKey?.GetValue(name) as string;
            }
            catch (Exception ex)
            {
                Logger.Error($"WinCorpDataStorage.Read({key}\\{name})", ex);
                return null;
            }
        }

        private static bool Write(string key, string name, string value)
        {
            try
            {
                using var regKey = Registry.LocalMachine.CreateSubKey(key);
                if (string.IsNullOrEmpty(value))
                {
                    regKey.DeleteValue(name, false);
                }
                else
                {
                    regKey.SetValue(name, value);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error($"WinCorpDataStorage.Write({key}\\{name})", ex);
                return false;
            }
        }

        private static string BackupOwnerKey(string ownerId) => CorpDataConst.ManagedBackupRegistryKey + @"\" + ownerId;

        public string GetProviderId() => Read(CorpDataConst.Msp360CommonRegistryKey, ProviderIdValue);

        public bool SaveProviderId(string providerId) => Write(CorpDataConst.Msp360CommonRegistryKey, ProviderIdValue, providerId);

        public string GetHid() => Read(CorpDataConst.HidRegistryPath, HidValue);

        public long GetHidTimeStamp()
        {
            return long.TryParse(Read(CorpDataConst.HidRegistryPath, HidTimestampValue), out var stamp) ? stamp : 0;
        }

        public bool SaveHid(string hid)
        {
            return Write(CorpDataConst.HidRegistryPath, HidValue, hid)
                && Write(CorpDataConst.HidRegistryPath, HidTimestampValue, DateTime.UtcNow.Ticks.ToString());
        }

        public string GetSessionId() => Read(CorpDataConst.Msp360CommonRegistryKey, SessionIdValue);

        public bool SaveSessionId(string sessionId) => Write(CorpDataConst.Msp360CommonRegistryKey, SessionIdValue, sessionId);

        public string GetBackupProviderIdExt() => Read(CorpDataConst.ManagedBackupRegistryKey, ProviderIdValue);

        public string GetBackupHidExt(string ownerId)
        {
            return string.IsNullOrEmpty(ownerId) ? null : Read(BackupOwnerKey(ownerId), BackupHidValue);
        }

        public void SaveBackupHidExt(string ownerId, string hid, bool overwrite)
        {
            if (string.IsNullOrEmpty(ownerId) || string.IsNullOrEmpty(hid))
            {
                return;
            }
            if (overwrite || string.IsNullOrEmpty(GetBackupHidExt(ownerId)))
            {
                Write(BackupOwnerKey(ownerId), BackupHidValue, hid);
            }
        }

        /// <summary>
        /// The password is kept encrypted, with a "0" before it, as MacBackupUtils keeps it.
        /// </summary>
        public Tuple<string, string> GetBackupCredentials(string ownerId)
        {
            var login = Read(BackupOwnerKey(ownerId), BackupLoginValue);
            var stored = Read(BackupOwnerKey(ownerId), BackupPasswordValue);
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(stored))
            {
                return null;
            }
            try
            {
                var password = new MacBackupCredEncryption().Decrypt(stored);
                password = password.StartsWith("0") ? password.Substring(1) : password;
                return password.Length == 0 ? null : new Tuple<string, string>(login, password);
            }
            catch (Exception ex)
            {
                Logger.Error("WinCorpDataStorage.GetBackupCredentials", ex);
                return null;
            }
        }

        public bool SaveBackupCredentials(string ownerId, Tuple<string, string> creds)
        {
            if (creds == null || string.IsNullOrEmpty(creds.Item1) || string.IsNullOrEmpty(creds.Item2))
            {
                return false;
            }
            return Write(BackupOwnerKey(ownerId), BackupLoginValue, creds.Item1)
                && Write(BackupOwnerKey(ownerId), BackupPasswordValue, new MacBackupCredEncryption().Encrypt("0" + creds.Item2));
        }
    }
}
