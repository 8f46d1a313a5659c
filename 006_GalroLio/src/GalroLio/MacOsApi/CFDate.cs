/*
 * Declares CoreFoundation bindings that create a CFDate from an absolute time in seconds and read
 * the current absolute time.
 */
using System;
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi
{
    public class CFDate
    {
        [DllImport( Constants.CoreFoundationLibrary, EntryPoint = "CFDateCreate" )]
        public static extern IntPtr CFDateCreate(IntPtr allocatorRef, double absoluteTime);

        [DllImport( Constants.CoreFoundationLibrary, EntryPoint = "CFAbsoluteTimeGetCurrent" )]
        public static extern double CFAbsoluteTimeGetCurrent();
    }
}
