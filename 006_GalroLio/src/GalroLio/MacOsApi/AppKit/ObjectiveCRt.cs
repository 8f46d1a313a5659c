/*
 * Declares P/Invoke entry points for Objective-C runtime lookups, all against the AppKit framework
 * path. A caller typically resolves a class with objc_getClass, or one from an instance with
 * object_getClass. It then passes that handle to class_getProperty and the property handle to
 * property_copyAttributeValue. Every handle and result is a raw IntPtr, so a zero result must be
 * checked by the caller.
 */
using System;
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.AppKit
{
    public class ObjectiveCRt
    {
        private const string AppKitLibrary = "/System/Library/Frameworks/AppKit.framework/AppKit";

        /// <summary>
        /// The class name is marshalled as an ANSI C string, and the returned class pointer is zero
        /// when no class has that name.
        /// </summary>
        [DllImport(AppKitLibrary, EntryPoint="objc_getClass", CharSet = CharSet.Ansi)]
        public static extern IntPtr objc_getClass(string name);
        
        [DllImport(AppKitLibrary, EntryPoint="object_getClass", CharSet = CharSet.Ansi)]
        public static extern IntPtr object_getClass(IntPtr obj);
        
        [DllImport(AppKitLibrary, EntryPoint="class_getProperty", CharSet = CharSet.Ansi)]
        public static extern IntPtr class_getProperty(IntPtr cls, string name);
        
        /// <summary>
        /// The returned C string is a copy the caller owns; read it with Marshal.PtrToStringAnsi
        /// before releasing it.
        /// </summary>
        [DllImport(AppKitLibrary, EntryPoint="property_copyAttributeValue", CharSet = CharSet.Ansi)]
        public static extern IntPtr property_copyAttributeValue(IntPtr property, string attributeName);
        
        /// <summary>
        /// Takes a native string object pointer rather than a .NET string, so the caller must build
        /// that object first.
        /// </summary>
        [DllImport(AppKitLibrary, EntryPoint="NSSelectorFromString")]
        public static extern IntPtr NSSelectorFromString(IntPtr cfstr);        
    }
}
