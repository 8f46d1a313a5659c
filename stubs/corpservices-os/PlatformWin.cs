// Stand-in for the Windows platform facts (WMI, Win32) that FeedbackHelperBase installs as
// MbsPlatform.I on Windows. That is calling the operating system only, and this machine has no
// Windows; here each member gives the plain equivalent from .NET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using GalroLio.CommonHelpers.SystemInfo.Antiviruses;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Antivirus;

namespace GalroLio.WinApi
{
    public class PlatformWin : MbsPlatform
    {
        public PlatformWin(bool readNow)
        {
        }

        public override string OsName => RuntimeInformation.OSDescription;
        public override Version OsVersion => Environment.OSVersion.Version;
        public override DateTime? GetSystemUptime() => DateTime.Now - TimeSpan.FromMilliseconds(Environment.TickCount64);

        public override List<Processor> GetProcessors() =>
            new List<Processor> { new Processor { Model = RuntimeInformation.ProcessArchitecture.ToString(), Family = RuntimeInformation.OSArchitecture.ToString() } };

        public override long GetTotalPhysicalMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
        public override long GetAvailablePhysicalMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes - GC.GetGCMemoryInfo().MemoryLoadBytes;

        public override string GetDiskInfoReport() =>
            string.Join(Environment.NewLine, DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => $" {d.Name} {Utils.FormatBytes((ulong)d.AvailableFreeSpace)} free of {Utils.FormatBytes((ulong)d.TotalSize)}"));

        public override bool IsCurrentUserAdmin() => Environment.IsPrivilegedProcess;
        public override string GetDomainName() => Environment.UserDomainName;
        public override List<AntivirusInfo> GetInstalledAntivirus() => new List<AntivirusInfo>();
    }
}
