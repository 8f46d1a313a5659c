// Stand-in for GalroLio.WinApi.WinApiCommon and WinApiInput, the app's Win32 structures (POINT,
// SIZE) and input calls, which are not in the sources. The structures keep the Win32 layout; the
// click goes through Windows Forms' cursor and is not injected into other processes.
using System.Drawing;
using System.Runtime.InteropServices;

namespace GalroLio.WinApi
{
    public static class WinApiCommon
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct PointApi
        {
            public int X;
            public int Y;

            public static implicit operator Point(PointApi point) => new Point(point.X, point.Y);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SizeApi
        {
            public int cx;
            public int cy;
        }

        public static PointApi PointApiFromPoint(Point point) => new PointApi { X = point.X, Y = point.Y };
    }

    public static class WinApiInput
    {
        /// <summary>
        /// Moves the cursor to the point; the click itself (SendInput) is Windows' alone.
        /// </summary>
        public static void SendMouseLeftButtonClick(WinApiCommon.PointApi point)
        {
            System.Windows.Forms.Cursor.Position = point;
        }
    }

    public static class Win32
    {
        public static Point GetMousePosition() => System.Windows.Forms.Control.MousePosition;
    }

    public static class WinApiMenu
    {
        /// <summary>
        /// Takes Close (Alt+F4) off a window's system menu while the remote side gets the keys, and
        /// puts it back. Stand-in: it keeps the state; the system menu is Windows' alone.
        /// </summary>
        public class SysCloseShortcut
        {
            public SysCloseShortcut(System.IntPtr handle)
            {
                Handle = handle;
            }

            public System.IntPtr Handle { get; }
            public bool Removed { get; private set; }

            public void Remove() => Removed = true;

            public void Restore() => Removed = false;
        }
    }
}
