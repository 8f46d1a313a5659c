using System;
using System.Runtime.InteropServices;

namespace CoreFoundation
{
    public class ObjcRuntime
    {
        /// <summary>
        /// The class name is marshalled as an ANSI string; an unknown name gives a zero pointer.
        /// </summary>
        [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", CharSet = CharSet.Ansi)]
        public static extern IntPtr objc_getClass(string aClsName);

        [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", CharSet = CharSet.Ansi)]
        public static extern IntPtr object_getClass(IntPtr aId);

        /// <summary>
        /// The lookup returns zero when the class has no such property.
        /// </summary>
        [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", CharSet = CharSet.Ansi)]
        public static extern IntPtr class_getProperty(IntPtr aRef, string aPropKey);

        /// <summary>
        /// The result is a copy, so the caller owns it.
        /// </summary>
        [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", CharSet = CharSet.Ansi)]
        public static extern IntPtr property_copyAttributeValue(IntPtr aPropertyRef, string aPropKey);

        /// <summary>
        /// Takes a native string object, not a managed string.
        /// </summary>
        [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit")]
        public static extern IntPtr NSSelectorFromString(IntPtr aStrId);
    }
}
