using System;
using System.Runtime.InteropServices;

#pragma warning disable CS0618

namespace CoreFoundation;

public class CfObject
{
    /// <summary>
    /// Marker for "no index found" returned by CoreFoundation search functions.
    /// </summary>
    public const long NotFound = -1L;
    
    /// <summary>
    /// A zero allocator makes CoreFoundation use its default allocator.
    /// </summary>
    public static nint DefaultAllocator = IntPtr.Zero;
    
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRelease")]
    public static extern void Release(IntPtr cf);
}
