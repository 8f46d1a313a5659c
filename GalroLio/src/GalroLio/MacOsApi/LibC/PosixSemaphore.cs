using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.LibC
{
    /// <summary>
    /// Named POSIX semaphores through the helper library, which keeps the sem_t pointers and hands
    /// out int ids. Each call returns 0 on success (Create: the id), -1 with errno set on failure.
    /// </summary>
    public class PosixSemaphore
    {
        [DllImport(Constants.HelperLibrary, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int chSemaphoreCreate(string name, int oflag, int mode, int value);

        [DllImport(Constants.HelperLibrary, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int chSemaphoreWait(int id);

        [DllImport(Constants.HelperLibrary, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int chSemaphoreTryWait(int id);

        [DllImport(Constants.HelperLibrary, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int chSemaphorePost(int id);

        [DllImport(Constants.HelperLibrary, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int chSemaphoreClose(int id);

        [DllImport(Constants.HelperLibrary, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern int chSemaphoreUnlink(string name);
    }
}
