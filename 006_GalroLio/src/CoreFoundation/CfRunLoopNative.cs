using System;
using System.Runtime.InteropServices;

#pragma warning disable CS0618

namespace CoreFoundation;

/// <summary>
/// CoreFoundation run loop functions used to drive event sources and callbacks on a thread.
/// </summary>
public class CfRunLoopNative
{
    /// <summary>
    /// The mode parameters take a CFString reference, so this name must first be turned into one.
    /// </summary>
    public const string DefaultRunLoopMode = "kCFRunLoopDefaultMode";
    
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopRun")]
    public static extern void Run();

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopStop")]
    public static extern void Stop(IntPtr cfRunLoopRef);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopGetCurrent")]
    public static extern IntPtr GetCurrent();

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopGetMain")]
    public static extern IntPtr GetMain();

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopAddSource")]
    public static extern void AddSource(IntPtr rl, IntPtr source, IntPtr mode);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopRemoveSource")]
    public static extern void RemoveSource(IntPtr rl, IntPtr source, IntPtr mode);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopCopyCurrentMode")]
    public static extern IntPtr CopyCurrentMode(IntPtr rl);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopSourceGetOrder")]
    public static extern long GetSourceOrder(IntPtr source);
}
