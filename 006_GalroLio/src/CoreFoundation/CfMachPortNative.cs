using System.Runtime.InteropServices;

#pragma warning disable CS0618

namespace CoreFoundation;

public class CfMachPortNative
{
    /// <summary>
    /// Layout must match the native context struct field for field, since native code reads it
    /// directly.
    /// </summary>
    public struct CfMachPortContext
    {
        public long Version;

        public nint Info;

        public nint Retain;

        public nint Release;

        public nint CopyDescription;
    }
    
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFMachPortCreateWithPort")]
    public static extern nint CreateWithPort(nint allocator, uint port, CfMachPortNative.MachPortCallback callbackPtr, nint context, ref bool shouldFreeInfo);
    
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFMachPortCreateRunLoopSource")]
    public static extern nint CreateRunLoopSource(nint allocator, nint cfMachPortRef, long order);

    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFMachPortGetPort")]
    public static extern uint GetPort(nint machPort);
    
    /// <summary>
    /// Runs on the thread whose run loop holds the port's source, once for each message received.
    /// </summary>
    public delegate void MachPortCallback(nint port, nint message, long size, nint info);
}
