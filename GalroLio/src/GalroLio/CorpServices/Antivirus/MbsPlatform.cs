using System;
using System.Collections.Generic;
using GalroLio.CommonHelpers.SystemInfo.Antiviruses;

namespace GalroLio.CorpServices.Antivirus
{
    /// <summary>
    /// The operating system facts that the feedback report lists. I is the platform in use; the
    /// caller sets it (FeedbackHelperBase does on Windows).
    /// </summary>
    public abstract class MbsPlatform
    {
        public static MbsPlatform I { get; set; }

        public class Processor
        {
            public string Model { get; set; }
            public string Family { get; set; }
        }

        public abstract string OsName { get; }
        public abstract Version OsVersion { get; }

        /// <summary>
        /// The time the system started, null when unknown.
        /// </summary>
        public abstract DateTime? GetSystemUptime();
        public abstract List<Processor> GetProcessors();
        public abstract long GetTotalPhysicalMemory();
        public abstract long GetAvailablePhysicalMemory();
        public abstract string GetDiskInfoReport();
        public abstract bool IsCurrentUserAdmin();
        public abstract string GetDomainName();
        public abstract List<AntivirusInfo> GetInstalledAntivirus();
    }
}
