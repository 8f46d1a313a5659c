/*
 * Reads and writes the files the macOS backup application keeps per owner under
 * /Library/Application Support. These are the owner's HID copy and a JSON settings file holding
 * the login and encrypted initial password, plus the owner id stored inside the app bundle. Path
 * helpers build every location from the owner id, and the credential methods go through
 * GetBackupJSettings and SaveBackupJSettings. Reads return null for any missing folder or file,
 * and errors in the credential and settings methods are logged and turned into null or false.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using static GalroLio.CorpServices.WinHardwareParams;

namespace GalroLio.CorpServices
{
    public class MacBackupUtils
    {
        private const string ClsName = "MacBackupUtils";

        public const string HidFileName = "HID";
        public const string SettingsFileName = "mbs_settings.json";

        /// <summary>
        /// The owner id is inserted unchanged; e.g. "abc" gives a path ending in "/abc/config".
        /// </summary>
        public static string BackupOwnerConfigPath(string ownerId)
        {
            return @"/Library/Application Support/Online Backup/" + ownerId + @"/config";
        }

        public static string BackupOwnerLogPath(string ownerId)
        {
            return @"/Library/Application Support/Online Backup/" + ownerId + @"/logs";
        }

        public static string BackupHidFile(string ownerConfigPath)
        {
            return Path.Combine(ownerConfigPath, HidFileName);
        }

        public static string BackupSettingsFile(string ownerConfigPath)
        {
            return Path.Combine(ownerConfigPath, SettingsFileName);
        }

        /// <summary>
        /// Finds the backup bundle through AppInfo.FromPList with an empty key and reads the owner
        /// id file from the bundle's resources.
        /// </summary>
        public static string GetBackupProviderIdExt()
        {
            var backupInfo = AppInfo.FromPList(string.Empty);
            if (backupInfo == null || !backupInfo.DataExists)
            {
                return null;
            }

            var ownerIdFilePath = Path.Combine(backupInfo.AppPath, @"Contents/Resources/share/OwnerID");
            if (!File.Exists(ownerIdFilePath))
            {
                return null;
            }

            // TrimEnd('\n') strips every trailing line feed but leaves a carriage return in place.
            return File.ReadAllText(ownerIdFilePath).TrimEnd('\n');
        }

        public static string GetBackupHidExt(string ownerId)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                return null;
            }

            var ownerConfigFolder = BackupOwnerConfigPath(ownerId);
            if (!Directory.Exists(ownerConfigFolder))
            {
                return null;
            }

            var hidFile = BackupHidFile(ownerConfigFolder);

            if (!File.Exists(hidFile))
            {
                return null;
            }

            return File.ReadAllText(hidFile).TrimEnd('\n');
        }

        /// <summary>
        /// Does nothing when owner or hid is empty. Without overwrite it only creates a missing
        /// folder and writes a missing file, so an existing copy is kept; with overwrite both steps
        /// run again.
        /// </summary>
        public static void SaveBackupHidExt(string ownerId, string hid, bool overwrite)
        {
            if (string.IsNullOrEmpty(ownerId))
            {
                return;
            }

            if (string.IsNullOrEmpty(hid))
            {
                return;
            }

            var configFolder = BackupOwnerConfigPath(ownerId);

            // Access is granted only when the folder is being created or overwrite is set.
            if (!Directory.Exists(configFolder) | overwrite)
            {
                Directory.CreateDirectory(configFolder);
                FolderAccess.GetInstance().GrantAccess(configFolder);
            }

            var hidFile = BackupHidFile(configFolder);

            if (!File.Exists(hidFile) | overwrite)
            {
                File.WriteAllText(hidFile, hid);
                // The writable attributes for all owner classes are reapplied after every write.
                darwin.setFileAttributes(darwin.MacFileAttr.Writable, darwin.MacOwnerAttr.All, hidFile);
            }
        }

        /// <summary>
        /// Maps the two credential keys of the settings JSON; the password key contains a space.
        /// </summary>
        private class MacBackupMbsSettings
        {
            public string Login;
            public string InitialPassword;
            
            public MacBackupMbsSettings()
            {
                
            }
            
            /// <summary>
            /// A missing key leaves its field null, and a null source gives an object with both
            /// fields null.
            /// </summary>
            public static MacBackupMbsSettings FromJObject(JObject source)
            {
                var dst = new MacBackupMbsSettings();

                if (source != null)
                {
                    if (source.TryGetValue("Login", out var val))
                    {
                        dst.Login = val.ToString();
                    }

                    if (source.TryGetValue("Initial Password", out val))
                    {
                        dst.InitialPassword = val.ToString();
                    }
                }

                return dst;
            }

            /// <summary>
            /// Sets only the two keys on the existing object, so every other setting in the file is
            /// kept.
            /// </summary>
            public void ToJObject(JObject dst)
            {
                dst["Login"] = Login;
                dst["Initial Password"] = InitialPassword;
            }

            public bool CredentialsAreSet => !string.IsNullOrEmpty(Login) && !string.IsNullOrEmpty(InitialPassword);
        }

        /// <summary>
        /// Decrypts the stored password and strips one leading "0", matching the "0" that
        /// SaveBackupCredentials prepends. E.g. "0secret" gives "secret", and a stored "0" alone
        /// yields null. Any exception, such as bad Base64, also gives null.
        /// </summary>
        public static Tuple<string, string> GetBackupCredentials(string ownerId)
        {
            try
            {
                var settings = GetBackupJSettings(ownerId);
                if (settings == null)
                {
                    return null;
                }

                var mbsParams = MacBackupMbsSettings.FromJObject(settings);
                if (mbsParams == null || !mbsParams.CredentialsAreSet)
                {
                    return null;
                }

                var enc = new MacBackupCredEncryption();
                var password = enc.Decrypt(mbsParams.InitialPassword);

                if (string.IsNullOrEmpty(password))
                {
                    return null;
                }

                if (password.StartsWith("0"))
                {
                    password = password.Substring(1);
                }

                if (password.Length == 0)
                {
                    return null;
                }

                return new Tuple<string, string>(mbsParams.Login, password);
            }
            catch (Exception ex)
            {
                Logger.Error("MacBackupUtils.GetBackupCredentials", ex);
            }

            return null;
        }

        /// <summary>
        /// Rejects a null tuple or an empty login or password, then encrypts "0" plus the password.
        /// If the file already holds a full credential pair and the bundle's owner id equals
        /// ownerId, ignoring case, the credentials are left as they are. Otherwise they are merged
        /// into the existing settings, or a new object, and the file is written.
        /// </summary>
        public static bool SaveBackupCredentials(string ownerId, Tuple<string, string> creds)
        {
            try
            {
                if (creds == null)
                {
                    return false;
                }

                var mbsParams = new MacBackupMbsSettings
                {
                    Login = creds.Item1,
                    InitialPassword = creds.Item2
                };

                if (!mbsParams.CredentialsAreSet)
                {
                    return false;
                }

                var encoding = new MacBackupCredEncryption();
                mbsParams.InitialPassword = encoding.Encrypt("0" + mbsParams.InitialPassword);

                var settings = GetBackupJSettings(ownerId);
                if (settings != null)
                {
                    var curParams = MacBackupMbsSettings.FromJObject(settings);
                    if (curParams != null && curParams.CredentialsAreSet)
                    {
                        var curProviderId = GetBackupProviderIdExt();
                        if (!string.IsNullOrEmpty(curProviderId))
                        {
                            if (string.Compare(curProviderId, ownerId, true) == 0) // is same as current account id?
                            {
                                return false; // don't overwrite creds for the same current account
                            }
                        }
                    }
                }

                if (settings == null)
                {
                    settings = new JObject();
                }

                mbsParams.ToJObject(settings);

                return SaveBackupJSettings(ownerId, settings);
            }
            catch (Exception ex)
            {
                Logger.Error("MacBackupUtils.SaveBackupCredentials", ex);
                return false;
            }
        }

        private static JObject GetBackupJSettings(string ownerId)
        {
            try
            {

                var ownerConfigFolder = BackupOwnerConfigPath(ownerId);
                if (!Directory.Exists(ownerConfigFolder))
                {
                    return null;
                }

                var settingsFile = BackupSettingsFile(ownerConfigFolder);
                if (!File.Exists(settingsFile))
                {
                    return null;
                }

                // Trailing line feeds are trimmed before parsing; malformed JSON is logged and
                // null is returned.
                return JObject.Parse(File.ReadAllText(settingsFile).TrimEnd('\n'));
            }
            catch (Exception ex)
            {
                Logger.Error("MacBackupUtils.GetBackupSettings", ex);
            }

            return null;
        }

        /// <summary>
        /// Creates the owner folder if needed and replaces the whole settings file with the
        /// indented JSON text.
        /// </summary>
        private static bool SaveBackupJSettings(string ownerId, JObject jSettings)
        {
            try
            {
                var ownerConfigFolder = BackupOwnerConfigPath(ownerId);
                if (!Directory.Exists(ownerConfigFolder))
                {
                    Directory.CreateDirectory(ownerConfigFolder);
                }

                var settingsFile = BackupSettingsFile(ownerConfigFolder);
                File.WriteAllText(settingsFile, jSettings.ToString());

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("MacBackupUtils.SaveBackupSettings", ex);
            }

            return false;
        }
    }
}
