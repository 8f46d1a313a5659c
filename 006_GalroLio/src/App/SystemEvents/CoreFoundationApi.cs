/*
 * Declares P/Invoke bindings into the system CoreFoundation framework for creating a CFDate from
 * absolute seconds and for reading the current absolute time.
 */
using System.Runtime.InteropServices;

namespace App.SystemEvents
{
    public class CoreFoundationApi
    {
        /// <summary>
        /// Absolute time is seconds relative to 1 January 2001, the same offset that CfDates
        /// computes.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CharSet=System.Runtime.InteropServices.CharSet.None, ExactSpelling=false, EntryPoint="CFDateCreate")]
        public static extern System.IntPtr DateCreate(System.IntPtr allocator, double absoluteTime);
        [System.Runtime.InteropServices.DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", CharSet=System.Runtime.InteropServices.CharSet.None, ExactSpelling=false, EntryPoint="CFAbsoluteTimeGetCurrent")]
        public static extern double AbsoluteTimeGetCurrent();
    }
}
