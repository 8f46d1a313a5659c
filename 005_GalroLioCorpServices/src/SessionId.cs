/*
 * Gives the process one session GUID, cached after first use and shared with other processes
 * through storage guarded by a named mutex. A process that creates the mutex generates and stores
 * a fresh id. Later processes wait for the mutex and read the stored id, regenerating it when it
 * is missing or malformed.
 */
using System;
using System.Threading;

namespace GalroLio.CorpServices
{
    public class SessionId
    {
        private const string ClsName = "SessionId";
        private static Mutex _mutex = null;

        private const string MutexName = @"Software\SYLERIO\MBS\SessionId";
        private static Guid? _sessionId;
        /// <summary>
        /// Get waits at most 60 s for the mutex and throws if it is not obtained.
        /// </summary>
        private const int AcquireMutexTimoutMs = 60000;
        private const int CreateMutexMacOsTimoutMs = 30000;

        public static Guid Get()
        {
            if (_sessionId.HasValue)
            {
                return _sessionId.Value;
            }

            var funcName = $"{ClsName}.Get";

            var ownMutex = false;
            try
            {
                // justCreated means this call created the mutex, and the code then treats it as
                // owned without a separate Acquire. The 30 s value is passed as the macOS creation
                // timeout.
                _mutex = OsAbSp.AcquireMutex(MutexName, true, out var justCreated, CreateMutexMacOsTimoutMs);
                if (justCreated)
                {
                    ownMutex = true;
                    _sessionId = Regenerate();
                    return _sessionId.Value;
                }

                // Exceptions reach the caller; the finally block releases the mutex only when
                // ownership was obtained.
                ownMutex = OsAbSp.Acquire(_mutex, AcquireMutexTimoutMs);
                if (!ownMutex)
                {
                    throw new InvalidOperationException("Cannot acquire mutex");
                }

                var saved = CorpOsObjects.Storage.GetSessionId();
                if (!Guid.TryParse(saved, out var result))
                {
                    Logger.Notice($"{funcName}: sessionId not defined or has invalid format - {saved}");
                    _sessionId = Regenerate();
                    return _sessionId.Value;
                }

                _sessionId = result;
                Logger.Notice($"{funcName}: got from storage");
            }
            finally
            {
                if (ownMutex)
                {
                    _mutex.ReleaseMutex();
                }
            }

            return _sessionId.Value;
        }

        /// <summary>
        /// The save result is not checked, so the returned id may not have been persisted.
        /// </summary>
        private static Guid Regenerate()
        {
            var sessionId = Guid.NewGuid();
            CorpOsObjects.Storage.SaveSessionId(sessionId.ToString());
            Logger.Notice("SessionId.Regenerate: done");
            return sessionId;
        }
    }
}
