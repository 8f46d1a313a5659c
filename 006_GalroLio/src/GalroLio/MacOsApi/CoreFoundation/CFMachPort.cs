/*
 * Binds Core Foundation Mach port calls: a port number is wrapped in a CFMachPort with a callback,
 * then turned into a run loop source that CFRunLoopAddSource can schedule.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreFoundation;

public class CFMachPort
{
    /// <summary>
    /// Layout mirrors Core Foundation's port context; the create call takes it as a raw pointer, so
    /// it must be placed in unmanaged memory first.
    /// </summary>
    public struct CFMachPortContext
    {
        public long Version;
        public nint Info;
        public nint Retain;
        public nint Release;
        public nint CopyDescription;
    }

    /// <summary>
    /// The marshalled function pointer lives only as long as this delegate, so a caller must hold a
    /// reference while the port can still call back.
    /// </summary>
    public delegate void CFMachPortCallBack(nint machPortRef,nint msgHeaderRef, long msgSize, nint infoRef);

// PROTOTYPE: CFMachPortRef CFMachPortCreateWithPort(CFAllocatorRef allocator, mach_port_t portNum, CFMachPortCallBack callout, CFMachPortContext *context, Boolean *shouldFreeInfo);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFMachPortCreateWithPort")]
    public static extern nint CFMachPortCreateWithPort(nint allocatorRef, uint portNum, CFMachPortCallBack callback, nint contextRef, ref bool shouldFreeInfo);

    // PROTOTYPE: CFRunLoopSourceRef   CFMachPortCreateRunLoopSource(CFAllocatorRef allocator, CFMachPortRef port, CFIndex order);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFMachPortCreateRunLoopSource")]
    public static extern nint CFMachPortCreateRunLoopSource(nint allocatorRef, nint machPortRef, long order);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFMachPortGetPort")]
    public static extern uint CFMachPortGetPort(nint machPortRef);
}
