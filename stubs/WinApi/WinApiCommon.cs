// Stand-in for GalroLio.WinApi.WinApiCommon and WinApiInput, the app's Win32 structures (POINT,
// SIZE), constants and input calls, which are not in the sources. The structures keep the Win32 layout; the
// click goes through Windows Forms' cursor and is not injected into other processes.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace GalroLio.WinApi
{
    public static class WinApiCommon
    {
        // Window messages and system commands (winuser.h).
        public const int WmSysCommand = 0x0112;
        public const int ScMinimize = 0xF020;
        public const int ScClose = 0xF060;

        [Flags]
        public enum EndSessionFlags : long
        {
            EndSessionCloseApp = 0x1,
            EndSessionCritical = 0x40000000,
            EndSessionLogoff = 0x80000000
        }

        [Flags]
        public enum KeyboardEventFlags
        {
            ExtendedKey = 0x1,
            KeyUp = 0x2
        }

        [Flags]
        public enum MouseEventFlags
        {
            Move = 0x1,
            LeftDown = 0x2,
            LeftUp = 0x4,
            Absolute = 0x8000
        }

        public enum VirtualKey
        {
            LBUTTON = 0x01,
            ESCAPE = 0x1B
        }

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
            public int X;
            public int Y;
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

        /// <summary>
        /// Whether the key or mouse button is down now (GetAsyncKeyState): the mouse buttons from
        /// Windows Forms, keys from WPF's keyboard.
        /// </summary>
        public static bool KeyIsDown(WinApiCommon.VirtualKey key) => key == WinApiCommon.VirtualKey.LBUTTON
            ? System.Windows.Forms.Control.MouseButtons.HasFlag(System.Windows.Forms.MouseButtons.Left)
            : System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.KeyInterop.KeyFromVirtualKey((int)key));
    }

    public static class Win32
    {
        public static Point GetMousePosition() => System.Windows.Forms.Control.MousePosition;
    }

    public static class WinApiMenu
    {
        /// <summary>
        /// Takes Close (Alt+F4) off a window's system menu while the remote side gets the keys, and
        /// puts it back. Stand-in: it does nothing; the system menu is Windows' alone.
        /// </summary>
        public class SysCloseShortcut
        {
            public SysCloseShortcut(System.IntPtr handle)
            {
                Handle = handle;
            }

            public System.IntPtr Handle { get; }
            public void Remove()
            {
            }

            public void Restore()
            {
            }
        }
    }
}
