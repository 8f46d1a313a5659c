using System.Reflection;

namespace GalroLio.CommonHelpers.SystemInfo.Antiviruses
{
    /// <summary>
    /// An installed antivirus, as sent in RegisterMsg and listed in the feedback environment info.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class AntivirusInfo
    {
        public string Name { get; set; }

        public string GetInfo()
        {
            return Name;
        }
    }
}
