using System.Reflection;

namespace GalroLio.CommonHelpers.SystemInfo
{
    /// <summary>
    /// Whether the machine is a virtual machine, as sent in RegisterMsg.InstanceType.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum VMInstanceEnum
    {
        Unknown,
        None,
    }
}
