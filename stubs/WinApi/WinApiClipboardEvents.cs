// Stand-in for GalroLio.WinApi.WinApiClipboardEvents and ProcessShutdownControl, the app's
// clipboard listener (AddClipboardFormatListener, WM_CLIPBOARDUPDATE) and shutdown block reason
// (ShutdownBlockReasonCreate/Destroy), which are not in the sources and are Windows' alone: the
// listener knows the message but registers nowhere, and the block reason is set nowhere.
using System;

namespace GalroLio.WinApi
{
    public class WinApiClipboardEvents : IDisposable
    {
        public const int WmClipboardUpdate = 0x031D;

        public WinApiClipboardEvents(IntPtr windowHandle)
        {
            WindowHandle = windowHandle;
        }

        public IntPtr WindowHandle { get; private set; }

        public static bool IsClipboardUpdateMessage(int msg) => msg == WmClipboardUpdate;

        public void Dispose()
        {
            WindowHandle = IntPtr.Zero;
        }
    }

    public static class ProcessShutdownControl
    {
        public static bool ShutdownBlockReasonCreate(IntPtr windowHandle, string reason)
        {
            return true;
        }

        public static bool ShutdownBlockReasonDestroy(IntPtr windowHandle)
        {
            return true;
        }
    }
}
