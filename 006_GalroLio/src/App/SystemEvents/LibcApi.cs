/*
 * P/Invoke declarations for libc memcmp and nanosleep and for threadSleep in libConnectHelper,
 * plus a Timespec layout of two 64-bit fields.
 */
using System;
using System.Runtime.InteropServices; 
using System.Security;

namespace App.SystemEvents {
    public class LibcApi {
        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the per-call security stack walk on runtimes that
        /// honor it.
        /// </summary>
        [DllImport("libc", EntryPoint="memcmp", CallingConvention=CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe int Memcmp(byte* left, byte* right, nuint count);
        /// <summary>
        /// Both arguments are raw pointers, so a Timespec has to be placed in native memory before
        /// it is passed.
        /// </summary>
        [DllImport("libc", EntryPoint="nanosleep", CallingConvention=CallingConvention.Cdecl)]
        public static extern int Nanosleep(IntPtr request, IntPtr remaining);
        [DllImport("libConnectHelper", EntryPoint="threadSleep", CallingConvention=CallingConvention.Cdecl)]
        public static extern void ThreadSleep(int duration);
        
        public struct Timespec
        {
            public long Seconds;
            public long Nanoseconds;
        }
    }
}
