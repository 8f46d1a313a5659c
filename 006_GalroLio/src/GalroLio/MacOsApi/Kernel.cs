using System;
using System.Runtime.InteropServices;
using System.Security;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Raw libc and helper bindings used for byte comparison and sleeping.
    /// </summary>
    public class Kernel
    {
        /// <summary>
        /// Sequential layout with two 64-bit fields so the struct matches a native timespec on
        /// 64-bit macOS.
        /// </summary>
        [StructLayout( LayoutKind.Sequential )]
        public struct TimeSpec
        {
            public long Seconds;
            public long NanoSeconds;
        }

        /// <summary>
        /// Uses binary comparison (Acts like C's memcmp)
        /// </summary>
        /// <param name="first">the first string</param>
        /// <param name="second">the second string to compare</param>
        /// <param name="count">the maximum-count of chars to compare</param>
        /// <returns>
        ///     less than zero means first is less than second<br></br>
        ///     zero means they're equal<br></br>
        ///     greater than zero means first is greater than second
        /// </returns>
        [DllImport( Constants.LIBC, SetLastError = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "memcmp" )]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe int UnsafeCompareMemory(byte* first, byte* second, UIntPtr count);

        /// <summary>
        /// Both arguments are raw pointers, so the caller must marshal a TimeSpec into unmanaged
        /// memory first; passing zero for Rem discards the remaining time.
        /// </summary>
        [DllImport( Constants.LIBC, CallingConvention = CallingConvention.Cdecl )]
        public static extern int nanosleep(IntPtr duration, IntPtr Rem);

        /// <summary>
        /// Blocking called method. Calls usleep.
        /// </summary>
        [DllImport( Constants.HelperLibrary, CallingConvention = CallingConvention.Cdecl )]
        public static extern void threadSleep(int intervalMs);
    }
}
