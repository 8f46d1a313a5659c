// Stand-in for GalroLio.WinApi.WinApiClipboardEvents, the app's Win32 clipboard listener
// (AddClipboardFormatListener and WM_CLIPBOARDUPDATE), which is not in the sources: it makes the
// same two user32 calls.
using System;
using System.Runtime.InteropServices;

namespace GalroLio.WinApi
{
    public class WinApiClipboardEvents : IDisposable
    {
        private const int WmClipboardUpdate = 0x031D;
        private IntPtr _handle;

        /// <summary>
        /// The window gets WM_CLIPBOARDUPDATE at each change of the clipboard.
        /// </summary>
        public WinApiClipboardEvents(IntPtr handle)
        {
            if (AddClipboardFormatListener(handle))
                _handle = handle;
        }

        public static bool IsClipboardUpdateMessage(int msg) => msg == WmClipboardUpdate;

        public void Dispose()
        {
            if (_handle != IntPtr.Zero)
                RemoveClipboardFormatListener(_handle);
            _handle = IntPtr.Zero;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool AddClipboardFormatListener(IntPtr hwnd);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RemoveClipboardFormatListener(IntPtr hwnd);
    }
}
