using System;
using System.Runtime.InteropServices;
using App.SystemEvents;

namespace CoreFoundation
{
    /// <summary>
    /// Every overload binds the same objc_msgSend entry point, and the declared signature alone
    /// decides how arguments are passed and the return read, so it must match the selector being
    /// sent.
    /// </summary>
    public class MsgSend
    {
        /// <summary>
        /// Use only for selectors that return nothing; the return register is ignored.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern void objc_msgSend(IntPtr receiver, IntPtr selector);

        /// <summary>
        /// For selectors returning an object or pointer.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern IntPtr objc_msgSend4(IntPtr receiver, IntPtr selector);

        /// <summary>
        /// The int return reads only the low 32 bits of the return register.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern int objc_msgSend2(IntPtr receiver, IntPtr selector);

        /// <summary>
        /// For selectors returning a 64-bit integer, such as length in NsDataConverter.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern long objc_msgSend5(IntPtr receiver, IntPtr selector);

        /// <summary>
        /// The return is marshalled as NativeResult, so its layout must match what the selector
        /// returns.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern NativeResult objc_msgSend3(IntPtr receiver, IntPtr selector);

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]

        public static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector, IntPtr arg);
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]

        public static extern IntPtr objc_msgSend3(IntPtr receiver, IntPtr selector, IntPtr arg);

        /// <summary>
        /// The UInt32 is passed before the pointer, in the same order as the selector's parameters.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector, UInt32 arg, IntPtr arg2);

        /// <summary>
        /// The bool return is marshalled by the default bool rule, so this is for selectors
        /// returning a boolean.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern bool objc_msgSend2(IntPtr receiver, IntPtr selector, IntPtr arg);

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern void objc_msgSend(IntPtr receiver, IntPtr selector, IntPtr arg, IntPtr arg2);

        /// <summary>
        /// The out pointer is passed as the address of a local that the selector writes to, for
        /// example an error slot.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector, IntPtr arg, out IntPtr result);

        /// <summary>
        /// For selectors whose second argument is an unsigned 64-bit integer.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector, IntPtr arg, ulong arg2);

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern Boolean objc_msgSend2(IntPtr receiver, IntPtr selector, IntPtr arg, IntPtr arg2);

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern Boolean objc_msgSend2(IntPtr receiver, IntPtr selector, IntPtr arg, out IntPtr result);

        /// <summary>
        /// Argument order must follow the selector: pointer, then 32-bit value, then out slot.
        /// </summary>
        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector, IntPtr arg, uint arg2, out IntPtr result);

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector, IntPtr arg, IntPtr arg2, IntPtr arg3, out IntPtr result);

        [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "objc_msgSend")]
        public static extern Boolean objc_msgSend2(IntPtr receiver, IntPtr selector, IntPtr arg, IntPtr arg2, IntPtr arg3, out IntPtr result);
    }
}
