/*
 * macOS storage for the provider id, session id and hardware id with its save timestamp, all kept
 * in one preferences plist. Each accessor takes a named mutex, loads the plist fresh, reads or
 * changes one key, saves when writing, and releases the mutex in finally. Failures are logged and
 * return null, 0 or false. Backup-owner data is passed through to MacBackupUtils.
 */
using System;

namespace GalroLio.CorpServices
{
    public class MacCorpDataStorage : ICorpDataStorage
    {
        private const string ClsName = "MacCorpDataStorage";
        private const string ProviderIdKey = "ProviderID";
        private const string SessionIdKey = "SessionId";
        private const string HidKey = "id";
        private const string HidTimestampKey = "timestamp";

        public string GetProviderId()
        {
            try
            {
                AcquireMutex();
                var pList = new GalroLio.MacOsApi.PList(CorpDataConst.Msp360PList);
                return pList.GetString(ProviderIdKey, null);
            }
            catch (Exception ex)
            {
                Logger.Error("MacCorpDataStorage.GetProviderId", ex);
            }
            finally
            {
                ReleaseMutex();
            }
            return null;
        }

        public bool SaveProviderId(string providerId)
        {
            try
            {
                AcquireMutex();
                var pList = new GalroLio.MacOsApi.PList(CorpDataConst.Msp360PList);

                // An empty id normally removes the key; when that bundle folder exists the plist
                // is left untouched and false is returned.
                if (string.IsNullOrEmpty(providerId))
                {
                    if (System.IO.Directory.Exists("/Applications/RMMAgent.app"))
                    {
                        return false; // not save to prevent RMM Agent to break the connection
                    }

                    pList.RemoveValue(ProviderIdKey);
                }
                else
                {
                    pList.SetValue(ProviderIdKey, providerId);
                }

                pList.Save();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("MacCorpDataStorage.SaveProviderId", ex);
            }
            finally
            {
                ReleaseMutex();
            }

            return false;
        }

        public string GetHid()
        {
            try
            {
                AcquireMutex();
                var pList = new GalroLio.MacOsApi.PList(CorpDataConst.Msp360PList);
                return pList.GetString(HidKey, null);
            }
            catch (Exception ex)
            {
                Logger.Error("MacCorpDataStorage.GetHid", ex);
            }
            finally
            {
                ReleaseMutex();
            }
            return null;
        }

        public long GetHidTimeStamp()
        {
            try
            {
                AcquireMutex();
                var pList = new GalroLio.MacOsApi.PList(CorpDataConst.Msp360PList);
                // Defaults to 0 when the key is absent, which HardwareId.Update treats as never
                // saved.
                return pList.GetValue(HidTimestampKey, 0L);
            }
            catch (Exception ex)
            {
                Logger.Error("MacCorpDataStorage.GetHidTimeStamp", ex);
            }
            finally
            {
                ReleaseMutex();
            }
            return 0;
        }

        public bool SaveHid(string hid)
        {
            try
            {
                AcquireMutex();
                var pList = new GalroLio.MacOsApi.PList(CorpDataConst.Msp360PList);
                pList.SetValue(HidKey, hid);
                // The UTC tick count is stored as text in the same save as the id. GetHidTimeStamp
                // reads it back as a long, and HardwareId.Update passes that to
                // DateTime.FromBinary.
                pList.SetValue(HidTimestampKey, DateTime.UtcNow.Ticks.ToString());
                pList.Save();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("MacCorpDataStorage.SaveHid", ex);
            }
            finally
            {
                ReleaseMutex();
            }

            return false;
        }

        public string GetSessionId()
        {
            try
            {
                AcquireMutex();
                var pList = new GalroLio.MacOsApi.PList(CorpDataConst.Msp360PList);
                return pList.GetString(SessionIdKey, null);
            }
            catch (Exception ex)
            {
                Logger.Error("MacCorpDataStorage.GetSessionId", ex);
            }
            finally
            {
                ReleaseMutex();
            }
            return null;
        }

        public bool SaveSessionId(string sessionId)
        {
            try
            {
                AcquireMutex();
                var pList = new GalroLio.MacOsApi.PList(CorpDataConst.Msp360PList);
                // An empty session id removes the key instead of storing an empty string.
                if (string.IsNullOrEmpty(sessionId))
                {
                    pList.RemoveValue(SessionIdKey);
                }
                else
                {
                    pList.SetValue(SessionIdKey, sessionId);
                }

                pList.Save();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("MacCorpDataStorage.SaveSessionId", ex);
            }
            finally
            {
                ReleaseMutex();
            }

            return false;
        }

        /// <summary>
        /// The plist path itself serves as the mutex name.
        /// </summary>
        private void AcquireMutex()
        {
            OsAbSp.AcquireNamedMutex(CorpDataConst.Msp360PList);
        }

        private void ReleaseMutex()
        {
            OsAbSp.ReleaseNamedMutex(CorpDataConst.Msp360PList);
        }

        public string GetBackupProviderIdExt()
        {
            return MacBackupUtils.GetBackupProviderIdExt();
        }

        public string GetBackupHidExt(string ownerId)
        {
            return MacBackupUtils.GetBackupHidExt(ownerId);
        }

        public void SaveBackupHidExt(string ownerId, string hid, bool overwrite)
        {
            MacBackupUtils.SaveBackupHidExt(ownerId, hid, overwrite);
        }

        public Tuple<string, string> GetBackupCredentials(string ownerId)
        {
            return MacBackupUtils.GetBackupCredentials(ownerId);
        }

        public bool SaveBackupCredentials(string ownerId, Tuple<string, string> creds)
        {
            return MacBackupUtils.SaveBackupCredentials(ownerId, creds);
        }
    }
}
