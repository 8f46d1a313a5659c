using System.Runtime.InteropServices;

#pragma warning disable CS0618

namespace CoreFoundation;

public class CfArrayNative
{
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayGetCount")]
    public static extern int GetCount(nint arrayRef);
    
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayGetValueAtIndex")]
    public static extern nint GetValueAtIndex(nint arrayRef, int index);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFArrayCreate")]
    public static extern nint Create(nint target, nint intPtr, long activeDisplaysCount, nint always0);
}
