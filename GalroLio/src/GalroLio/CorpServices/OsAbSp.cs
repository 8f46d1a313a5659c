using System;
using System.Collections.Generic;
using System.Threading;
using GalroLio.Base;

namespace GalroLio.CorpServices
{
    /// <summary>
    /// Named mutexes for the corp data kept across processes, made through BaseOsObjects.Sync.
    /// </summary>
    public static class OsAbSp
    {
        private static readonly Dictionary<string, Mutex> _named = new Dictionary<string, Mutex>();

        public static Mutex AcquireMutex(string name)
        {
            return AcquireMutex(name, false, out _, 0);
        }

        /// <summary>
        /// Opens or creates the mutex; justCreated tells whether this call created it (and then owns
        /// it when initiallyOwned). A failure is retried until timeoutMs has passed.
        /// </summary>
        public static Mutex AcquireMutex(string name, bool initiallyOwned, out bool justCreated, int timeoutMs)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                try
                {
                    return BaseOsObjects.Sync.CreateGlobalMutex(initiallyOwned, BaseOsObjects.GlobalObjectName(name), out justCreated);
                }
                catch (Exception) when (DateTime.UtcNow < deadline)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public static bool Acquire(Mutex mutex, int timeoutMs)
        {
            try
            {
                return mutex.WaitOne(timeoutMs);
            }
            catch (AbandonedMutexException)
            {
                return true;
            }
        }

        public static void Release(Mutex mutex)
        {
            mutex.ReleaseMutex();
        }

        public static void AcquireNamedMutex(string name)
        {
            Mutex mutex;
            lock (_named)
            {
                if (!_named.TryGetValue(name, out mutex))
                {
                    mutex = AcquireMutex(name);
                    _named[name] = mutex;
                }
            }
            Acquire(mutex, Timeout.Infinite);
        }

        public static void ReleaseNamedMutex(string name)
        {
            Mutex mutex;
            lock (_named)
            {
                _named.TryGetValue(name, out mutex);
            }
            mutex?.ReleaseMutex();
        }
    }
}
