/*
 * Keeps a process-wide hardware id cached in a static field and loads it lazily from the OS
 * storage. When storage holds no id, it is recovered from the per-owner copy kept for the backup
 * application, or else replaced by a new GUID. Persisting goes through Update, which needs a named
 * mutex and refuses to save again within 60 seconds of the last save. SetOwnerId supplies the
 * owner used for the per-owner copy. Two special id forms are recognised: a fixed boot-restore id
 * and ids containing the quick-support marker.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GalroLio.CorpServices
{
    /// <summary>
    /// provides access to storage of a rspa hardware id
    /// </summary>
    public class HardwareId
    {
        public const string ClsName = "HardwareId";

        private const string BootRestoreModeHid = "{47E2208E-FB82-40D9-BEDE-4BEDC6F6B67E}";
        /// <summary>
        /// Cached result of IsBootRestoreMode; null until the property is first read.
        /// </summary>
        private static bool? _isBootRestoreMode;

        public const string QuickSupportModeHidPrefix = "QSUPPORT";
        
        /// <summary>
        /// Null means not loaded yet; an empty string after loading makes the next GetValue attempt
        /// recovery again.
        /// </summary>
        private static string _hid = null;
        private static string _ownerId = null;

        /// <summary>
        /// With a non-empty owner, loads or creates the id and then copies it to the owner's store
        /// without replacing an existing copy.
        /// </summary>
        public static void SetOwnerId(string ownerId)
        {
            _ownerId = ownerId;

            if (!string.IsNullOrEmpty(_ownerId))
            {
                GetValue(); // load hid from persistent storage into memory
                SaveBackupExtValue(false);
            }
        }

        public static string ReadValue()
        {
            return CorpOsObjects.Storage.GetHid();
        }

        public static string ReadBackupExtValue()
        {
            return CorpOsObjects.Storage.GetBackupHidExt(_ownerId);
        }

        private static void SaveBackupExtValue(bool overwrite)
        {
            CorpOsObjects.Storage.SaveBackupHidExt(_ownerId, GetValue(), overwrite);
        }

        /// <summary>
        /// Storage is read only while _hid is null. If the id is empty, the owner copy is used and
        /// saved through Update, and _hid keeps it even when Update skips the save. Otherwise
        /// Regenerate sets _hid only if Update gets past its mutex and 60-second checks, so the
        /// result can still be empty.
        /// </summary>
        public static string GetValue()
        {
            if (_hid == null)
            {
                _hid = ReadValue();
            }

            if (string.IsNullOrEmpty(_hid))
            {
                // used after OS restore on Windows && MacOS with Online Backup installed
                var hidExt = ReadBackupExtValue();
                if (!string.IsNullOrEmpty(hidExt))
                {
                    _hid = hidExt;
                    Update(hidExt, out var _);
                }
                else
                {
                    Regenerate(out var _);
                }
            }
            return _hid;
        }

        /// <summary>
        /// Changes only the in-memory value; nothing is persisted.
        /// </summary>
        public static void SetValue(string value)
        {
            _hid = value;
        }

        public static bool IsBootRestoreModeHid(string hid)
        {
            // Compared with the fixed id, ignoring case under the current culture.
            return !string.IsNullOrEmpty(hid) && BootRestoreModeHid.Equals(hid, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Computed once and cached. It is false on every non-Windows OS and whenever reading the
        /// id throws; on Windows the first read may itself load or generate the id.
        /// </summary>
        public static bool IsBootRestoreMode
        {
            get
            {
                if (_isBootRestoreMode.HasValue)
                {
                    return _isBootRestoreMode.Value;
                }

                try
                {
                    if (!OperatingSystem.IsWindows())
                    {
                        _isBootRestoreMode = false;
                    }
                    else
                    {
                        _isBootRestoreMode = IsBootRestoreModeHid(GetValue());
                    }
                }
                catch
                {
                    _isBootRestoreMode = false;
                }

                return _isBootRestoreMode.Value;
            }
        }

        public static bool IsQuickSupportModeHid(string hid)
        {
            // The marker may appear anywhere in the id, not only at the start, and case is
            // ignored.
            return !string.IsNullOrEmpty(hid) && hid.Contains(QuickSupportModeHidPrefix, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Tries to save a new random GUID through Update; resultString explains a skip or failure.
        /// </summary>
        public static bool Regenerate(out string resultString)
        {
            return Update(Guid.NewGuid().ToString(), out resultString);
        }

        /// <summary>
        /// Public so other code can see that an update is running. Update takes it after obtaining
        /// the mutex and releases it on its skip, success and save-failure returns.
        /// </summary>
        public static BusyFlag RegenerateInProgress = new BusyFlag(false);
        /// <summary>
        /// Order: try the named mutex without waiting, take the busy flag, check the age of the
        /// last save, then set _hid and persist it. A zero stamp means never saved and skips the
        /// age check, and a stamp that DateTime.FromBinary cannot decode is logged and also skips
        /// it.
        /// </summary>
        private static bool Update(string newValue, out string resultString)
        {
            var funcName = $"{ClsName}.Update";
            resultString = null;
            try
            {
                var updateMutex = OsAbSp.AcquireMutex(CorpDataConst.HidRegistryPath);
                // Timeout 0 means that when another holder has the mutex the update is skipped at
                // once rather than waited for.
                if (!OsAbSp.Acquire(updateMutex, 0))
                {
                    resultString = $"{funcName} skipped: can't acquire mutex";
                    Logger.Warn(resultString);
                    return false;
                }

                RegenerateInProgress.AcquireIfNotBusy();
                
                var savedStampLong = CorpOsObjects.Storage.GetHidTimeStamp();
                if (savedStampLong != 0)
                {
                    TimeSpan? elapsedTimeSinceSavedStampSpan = null;
                    try
                    {
                        var savedStamp = DateTime.FromBinary(savedStampLong);
                        elapsedTimeSinceSavedStampSpan = DateTime.UtcNow - savedStamp;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error($"{funcName}.CalcElapsedTime", ex);
                    }

                    if (elapsedTimeSinceSavedStampSpan.HasValue)
                    {
                        // Blocks a second save within 60 seconds; e.g. a stamp 45 s old is skipped
                        // with "elapsedTime 45s" while one 61 s old proceeds. A stamp in the
                        // future gives a negative span and is skipped too.
                        if (elapsedTimeSinceSavedStampSpan.Value.TotalSeconds < 60)
                        {
                            resultString = $"{funcName} skipped: timeout not exceeded, elapsedTime {elapsedTimeSinceSavedStampSpan.Value.TotalSeconds}s";
                            Logger.Warn(resultString);
                            OsAbSp.Release(updateMutex);
                            RegenerateInProgress.Release();
                            return false;
                        }
                    }
                }

                var ret = false;
                try
                {
                    // _hid changes before the save, so a failed save still leaves the new id in
                    // memory.
                    _hid = newValue;

                    if (!CorpOsObjects.Storage.SaveHid(_hid))
                    {
                        resultString = $"{funcName}.SaveHid failed";
                    }
                    else
                    {
                        resultString = $"{funcName} completed, new Hid: {_hid}";
                        Logger.Notice(resultString);
                        ret = true;
                    }
                }
                catch (Exception ex)
                {
                    resultString = $"{funcName}.SaveHid failed: {ex.Message}";
                    Logger.Error(resultString);
                }
            
                if (updateMutex != null)
                {
                    OsAbSp.Release(updateMutex);
                }

                RegenerateInProgress.Release();
                return ret;
            }
            catch (Exception ex)
            {
                Logger.Error(funcName, ex);
                resultString = $"{funcName} internal error: {ex.Message}";
            }

            return false;
        }
    }

    /// <summary>
    /// Forwards every call to the shared application log under one fixed source tag, so all
    /// messages from this library carry the same source.
    /// </summary>
    internal static  class Logger
    {
        private const string Source = "RA_CORPSERVICES";

        public static void Debug(string message)
        {
            GalroLio.Log.AppLog.Instance.Debug(Source, message);
        }

        public static void DebugFormat(string format, params object[] args)
        {
            GalroLio.Log.AppLog.Instance.DebugFormat(Source, format, args);
        }

        public static void Info(string message)
        {
            GalroLio.Log.AppLog.Instance.Info(Source, message);
        }

        public static void InfoFormat(string format, params object[] args)
        {
            GalroLio.Log.AppLog.Instance.InfoFormat(Source, format, args);
        }

        public static void Notice(string message)
        {
            GalroLio.Log.AppLog.Instance.Notice(Source, message);
        }

        public static void NoticeFormat(string format, params object[] args)
        {
            GalroLio.Log.AppLog.Instance.NoticeFormat(Source, format, args);
        }

        public static void Warn(string message)
        {
            GalroLio.Log.AppLog.Instance.Warn(Source, message);
        }

        public static void WarnFormat(string format, params object[] args)
        {
            GalroLio.Log.AppLog.Instance.WarnFormat(Source, format, args);
        }

        public static void Error(string message)
        {
            GalroLio.Log.AppLog.Instance.Error(Source, message);
        }

        public static void Error(string message, Exception exception)
        {
            GalroLio.Log.AppLog.Instance.Error(Source, message, exception);
        }

        public static void ErrorFormat(string format, params object[] args)
        {
            GalroLio.Log.AppLog.Instance.ErrorFormat(Source, format, args);
        }

        public static void Fatal(string message)
        {
            GalroLio.Log.AppLog.Instance.Fatal(Source, message);
        }

        public static void Fatal(string message, Exception exception)
        {
            GalroLio.Log.AppLog.Instance.Fatal(Source, message, exception);
        }

        public static void FatalFormat(string format, params object[] args)
        {
            GalroLio.Log.AppLog.Instance.FatalFormat(Source, format, args);
        }
    }
}
