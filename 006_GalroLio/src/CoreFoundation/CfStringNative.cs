using System;
using System.Runtime.InteropServices;

#pragma warning disable CS0618

namespace CoreFoundation;

/// <summary>
/// CoreFoundation string functions; every string returned by a Create call is owned by the caller
/// and must be freed with CfObject.Release.
/// </summary>
public class CfStringNative
{
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringCreateWithCString")]
    public static extern IntPtr CreateWithCString(IntPtr allocator, string cStr, EventMask encoding);
    
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringCreateWithBytes")]
    public static extern IntPtr CreateWithBytes(IntPtr allocator, IntPtr bytes, long numBytes, EventMask encoding, bool isExternalRepresentation);
    
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetLength")]
    public static extern long GetLength(IntPtr cfString);
    
   [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetMaximumSizeForEncoding")]
    public static extern long GetMaximumSizeForEncoding(long length, EventMask encoding);
    
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetCString")]
    public static extern bool GetCString(IntPtr cfString, byte[] buffer, long bufferSize, EventMask encoding);
    
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFStringGetCStringPtr")]
    public static extern IntPtr GetCStringPtr(IntPtr cfString, EventMask encoding);
}
