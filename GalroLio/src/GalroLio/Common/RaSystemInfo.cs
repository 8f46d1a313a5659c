using System;
using GalroLio.CommonHelpers;
using Newtonsoft.Json.Linq;

namespace GalroLio.Common
{
    public enum RaSystemId
    {
        Unknown,
        Windows,
        Mac,
        MacArm,
        Linux,
        Linux32Bit,
        FreeBsd,
        FreeBsd32Bit,
        Android,
        iOS,
        BrowserSession,
        // The ids that older versions of the app report.
        Win,
        Unix,
        MacTight,
        MacUnix,
        MacUnixTight,
        MacV1,
        MacV2,
        MacArmV2
    }

    /// <summary>
    /// The operating system of one side of a connection and, when full, the computer's name and the
    /// OS version.
    /// </summary>
    [Serializable]
    public class RaSystemInfo : ToAndFromString<RaSystemInfo>
    {
        public RaSystemId SystemId;
        public string ComputerName = string.Empty;
        public string SystemVersion = string.Empty;
        public string UserName = string.Empty;

        public RaSystemInfo()
        {
        }

        /// <summary>
        /// This machine's system id; with full also its name and OS version.
        /// </summary>
        public RaSystemInfo(bool full)
        {
            SystemId = Current();
            if (!full) return;
            ComputerName = Environment.MachineName;
            SystemVersion = Environment.OSVersion.VersionString;
            UserName = Environment.UserName;
        }

        public static RaSystemId Current()
        {
            var arm = System.Runtime.InteropServices.RuntimeInformation.OSArchitecture == System.Runtime.InteropServices.Architecture.Arm64;
            if (OperatingSystem.IsWindows()) return RaSystemId.Windows;
            if (OperatingSystem.IsMacOS()) return arm ? RaSystemId.MacArm : RaSystemId.Mac;
            if (OperatingSystem.IsFreeBSD()) return Environment.Is64BitOperatingSystem ? RaSystemId.FreeBsd : RaSystemId.FreeBsd32Bit;
            if (OperatingSystem.IsLinux()) return Environment.Is64BitOperatingSystem ? RaSystemId.Linux : RaSystemId.Linux32Bit;
            return RaSystemId.Unknown;
        }

        public JObject ToJObject() => JObject.FromObject(this);
    }

    public static class RaSystemIdExtensions
    {
        public static bool IsMacV2SystemId(this RaSystemId systemId) => systemId is RaSystemId.MacV2 or RaSystemId.MacArmV2;
    }
}
