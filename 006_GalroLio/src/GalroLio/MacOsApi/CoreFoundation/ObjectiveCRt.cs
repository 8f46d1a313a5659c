using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreFoundation;
//extern __OBJC_TYPED_DEP(3.0) void    *objc_msgSend( id, SEL, ... ) AVAILABLE_IOS_TYPED_DEP(6.0); 

public class ObjectiveCRt
{
    // void = void (target, selector)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_retVoid(nint target, nint selector);

    // IntPtr = void (target, selector)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern nint objc_msgSend_retIntPtr(nint target, nint selector);

    // int = void (target, selector)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern int objc_msgSend_retInt(nint target, nint selector);

    // long = void (target, selector)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern long objc_msgSend_retLong(nint target, nint selector);

    // NSPoint = void (target, selector)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern NSPoint objc_msgSend_retNSPoint(nint target, nint selector);

    // IntPtr = IntPtr (target, selector, param)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern nint objc_msgSend_retVoid_IntPtr(nint target, nint selector, nint param);

    // IntPtr = IntPtr (target, selector, param)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern nint objc_msgSend_retIntPtr_IntPtr(nint target, nint selector, nint param);

    // IntPtr = IntPtr (target, selector, UInt32 param1, IntPtr param2)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern nint objc_msgSend_retIntPtr_UInt32_IntPtr(nint target, nint selector, uint param1, nint param2);

    // bool = IntPtr (target, selector, param)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern bool objc_msgSend_retBool_IntPtr(nint target, nint selector, nint param);

    // void = IntPtr (target, selector, param1, param2)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_retVoid_IntPtr_IntPtr(nint target, nint selector, nint param1, nint param2);

    // IntPtr = IntPtr (target, selector, param1, out param2)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern nint objc_msgSend_retIntPtr_IntPtr_outIntPtr(nint target, nint selector, nint param1, out nint param2);

    // IntPtr = IntPtr (target, selector, param1, UInt64 param2)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern nint objc_msgSend_retIntPtr_IntPtr_UInt64(nint target, nint selector, nint param1, ulong param2);

    // bool = IntPtr (target, selector, param1, param2)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern bool objc_msgSend_retBool_IntPtr_IntPtr(nint target, nint selector, nint param1, nint param2);

    // bool = IntPtr (target, selector, param1, out param2)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern bool objc_msgSend_retBool_IntPtr_outIntPtr(nint target, nint selector, nint param1, out nint param2);

    // IntPtr (target, selector, param1, UInt32 param2, out param3)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern nint objc_msgSend_retIntPtr_IntPtr_UInt32_outIntPtr(nint target, nint selector, nint param1, uint param2, out nint param3);

    // IntPtr (target, selector, param1, param2, param3, out param4)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern nint objc_msgSend_retIntPtr_IntPtr_IntPtr_IntPtr_outIntPtr(nint target, nint selector, nint param1, nint param2, nint param3, out nint param4);

    // bool (target, selector, param1, param2, param3, out param4)
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
    public static extern bool objc_msgSend_retBool_IntPtr_IntPtr_IntPtr_outIntPtr(nint target, nint selector, nint param1, nint param2, nint param3, out nint param4);
}
