/*
 * Binds basic Core Foundation array calls for counting, reading and creating arrays.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreFoundation;

public class CFArray
{
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayGetCount")]
    public static extern int CFArrayGetCount(nint array);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayGetValueAtIndex")]
    public static extern nint CFArrayGetValueAtIndex(nint array, int index);

    /// <summary>
    /// values points to a native block of numValues pointers; the created array belongs to the
    /// caller and needs CFRelease.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayCreate")]
    public static extern nint CFArrayCreate(nint allocator, nint values, long numValues, nint callbackStruct);
}
