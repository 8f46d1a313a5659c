using System;
using System.Runtime.InteropServices;

namespace GalroLio.Wpf.Utils
{
    /// <summary>
    /// The WM_WINDOWPOSCHANGING message and its WINDOWPOS structure, read by the window hooks
    /// that follow a window's move or resize before it happens.
    /// </summary>
    public static class NativeWP
    {
        public const int WM_WINDOWPOSCHANGING = 0x0046;

        public delegate void ResizeHandler(object sender, WINDOWPOS wp);

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }
    }
}
