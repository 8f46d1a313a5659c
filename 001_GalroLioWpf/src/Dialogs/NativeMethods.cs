/*
 * Imports Win32 functions from user32 and Gdi32 for dialog windows. They read and set the
 * foreground window, animate a window's show or hide, and build a rounded-rectangle region.
 */
using System;
using System.Runtime.InteropServices;


namespace GalroLio.Wpf.Dialogs
{
    internal static class NativeMethods
    {
        [DllImport("user32", EntryPoint = "GetForegroundWindow")]
        internal static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Returns false when Windows refuses to change the foreground window, so a caller cannot
        /// assume the window came to the front.
        /// </summary>
        [DllImport("user32", EntryPoint = "SetForegroundWindow")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32", EntryPoint = "AnimateWindow")]
        internal static extern bool AnimateWindow(IntPtr hWnd, Int32 dwTime, Int32 dwFlags);
       
        /// <summary>
        /// The last two arguments give the size of the ellipse used for each corner, so
        /// 0,0,200,100,10,10 gives a 200 by 100 region with 10 by 10 corner ellipses. The caller
        /// owns the returned region handle unless a window takes it through SetWindowRgn.
        /// </summary>
        [DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
        internal static extern IntPtr CreateRoundRectRgn
        (
            int nLeftRect,
            int nTopRect,
            int nRightRect,
            int nBottomRect,
            int nWidthEllipse,
            int nHeightEllipse
        );
    }
}
