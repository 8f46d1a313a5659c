/*
 * Binds Core Foundation run loop calls: a thread gets its run loop, adds sources to it in a mode,
 * runs it until CFRunLoopStop is called on that loop, and can remove the sources again.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreFoundation;
//CFRunLoop Reference
//https://developer.apple.com/documentation/corefoundation/cfrunloop-rhr?language=objc
public class CFRunLoop
{
    /// <summary>
    /// A managed string, while the mode parameters below take a native reference, so it has to be
    /// turned into a CFString before being passed.
    /// </summary>
    public const string CFRunLoopDefaultMode = "kCFRunLoopDefaultMode";

    /// <summary>
    /// Blocks the calling thread and runs its current run loop until it is stopped.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopRun")]
    public static extern void CFRunLoopRun();

    // PROTOTYPE: void CFRunLoopStop(CFRunLoopRef rl);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopStop")]
    public static extern void CFRunLoopStop(nint runLoopRef);

    // PROTOTYPE: CFRunLoopRef CFRunLoopGetCurrent();
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopGetCurrent")]
    public static extern nint CFRunLoopGetCurrent();

    // PROTOTYPE: CFRunLoopRef CFRunLoopGetMain();
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopGetMain")]
    public static extern nint CFRunLoopGetMain();

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopAddSource")]
    public static extern void CFRunLoopAddSource(nint runLoopRef, nint sourceRef, nint cfRunLoopMode);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopRemoveSource")]
    public static extern void CFRunLoopRemoveSource(nint runLoopRef, nint sourceRef, nint cfRunLoopMode);

    /// <summary>
    /// Follows the Copy rule: the returned mode string belongs to the caller and needs CFRelease.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopCopyCurrentMode")]
    public static extern nint CFRunLoopCopyCurrentMode(nint runLoopRef);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFRunLoopSourceGetOrder")]
    public static extern long CFRunLoopSourceGetOrder(nint source);

}
