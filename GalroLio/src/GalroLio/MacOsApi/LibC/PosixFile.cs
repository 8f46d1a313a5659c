using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.LibC
{
    public class PosixFile
    {
        /// <summary>
        /// mode is a mode_t, 16 bits on macOS. Returns 0 on success, -1 with errno set on failure.
        /// </summary>
        [DllImport(Constants.LIBC, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int chmod(string path, ushort mode);
    }
}
