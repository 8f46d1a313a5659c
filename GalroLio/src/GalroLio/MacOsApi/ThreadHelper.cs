using System;
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Blocks the calling thread through libc nanosleep.
    /// </summary>
    public class ThreadHelper
    {
        public static void Sleep(int delay)
        {
            var timeSpec = new Kernel.TimeSpec { Seconds = delay / 1000, NanoSeconds = (delay % 1000) * 1000000L };
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf<Kernel.TimeSpec>());
            try
            {
                Marshal.StructureToPtr(timeSpec, ptr, false);
                Kernel.nanosleep(ptr, IntPtr.Zero);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }
}
