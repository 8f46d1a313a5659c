/*
 * Picks the Windows or macOS implementations of storage and applications once, in the static
 * constructor, and exposes them as process-wide singletons; any non-Windows OS gets the macOS
 * ones.
 */
using System;

namespace GalroLio.CorpServices
{
    public class CorpOsObjects
    {
        private static readonly ICorpDataStorage _storage;
        private static readonly ICorpApplications _applications;
        public static ICorpDataStorage Storage => _storage;
        public static ICorpApplications Applications => _applications;

        static CorpOsObjects()
        {
            if (OperatingSystem.IsWindows())
            {
                _storage = new WinCorpDataStorage();
                _applications = new WinCorpApplications();
                return;
            }

            _storage = new MacCorpDataStorage();
            _applications = new MacCorpApplications();
        }

        /// <summary>
        /// Unlike Storage, a new watcher is created on every call, and ownerId reaches only the
        /// macOS watcher.
        /// </summary>
        public static IHidWatcher NewHidWatcher(string ownerId)
        {
            if (OperatingSystem.IsWindows())
            {
                return new WinHidWatcher();
            }

            return new MacHidWatcher(ownerId);
        }
    }
}
