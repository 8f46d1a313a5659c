/*
 * Holds shared Core Foundation constants and the release call.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreFoundation;

public class CFObject
{
    /// <summary>
    /// Zero selects Core Foundation's default allocator.
    /// </summary>
    public static nint CFAllocatorDefault = nint.Zero;
    public const long CFNotFound = -1;

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRelease")]
    public static extern void CFRelease(nint cfObject);
}
