// Stand-in for GalroLio.WinApi.ProcessShutdownControl, the app's wrapper of Windows' shutdown block
// reason (ShutdownBlockReasonCreate/Destroy), which is not in the sources: it makes the same
// user32 calls.
using System;
using System.Runtime.InteropServices;

namespace GalroLio.WinApi
{
    public static class ProcessShutdownControl
    {
        public static bool ShutdownBlockReasonCreate(IntPtr handle, string reason) => Create(handle, reason);

        public static bool ShutdownBlockReasonDestroy(IntPtr handle) => Destroy(handle);

        [DllImport("user32.dll", EntryPoint = "ShutdownBlockReasonCreate", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool Create(IntPtr hWnd, string reason);

        [DllImport("user32.dll", EntryPoint = "ShutdownBlockReasonDestroy", SetLastError = true)]
        private static extern bool Destroy(IntPtr hWnd);
    }
}
