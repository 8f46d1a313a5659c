// Stand-in for the viewer's Windows input hooks (a window subclass for the mouse, the low-level mouse hook
// WH_MOUSE_LL and the keyboard hook WH_KEYBOARD_LL that catch the user's input for the remote side): they
// are Windows API calls, which this Linux machine doesn't have. Here nothing is hooked: no input events are
// raised; converting a point gives it as an absolute mouse move, unscaled.
using System;
using GalroLio.Common;
using GalroLio.WinApi;

namespace GalroLio.Client
{
    public class MouseEvents
    {
        public event EventHandler<MouseEventArgs> MouseEventHandler;

        public void Hook(IntPtr windowHandle)
        {
        }

        public void Unhook()
        {
        }

        public static void ConvertToMouseBriefInputExt(IntPtr windowHandle, WinApiCommon.PointApi point, ref MouseBriefInputExt mouseBriefInputExt)
        {
            mouseBriefInputExt.X = point.X;
            mouseBriefInputExt.Y = point.Y;
            mouseBriefInputExt.Flags = (int)(WinApiCommon.MouseEventFlags.Absolute | WinApiCommon.MouseEventFlags.Move);
        }
    }

    public class MouseEventLLArgs : EventArgs
    {
        public MouseEventsLL.PositionState PositionState;
    }

    public class MouseEventsLL
    {
        /// <summary>Whether the pointer is over the hooked window.</summary>
        public enum PositionState
        {
            In,
            Out
        }

        public event EventHandler<MouseEventLLArgs> MouseEventLLHandler;

        public void Hook(IntPtr windowHandle)
        {
        }

        public void Unhook()
        {
        }
    }

    public class KeyboardEvents
    {
        public event EventHandler<KeyboardEventArgs> KeyboardEventHandler;
        public event EventHandler<ApplyRkcModeCfgRequestEventArgs> ApplyRkcModeCfgRequestEventHandler;

        public void Hook(IntPtr windowHandle)
        {
        }

        public void Unhook()
        {
        }

        /// <summary>The remote system decides the key mapping (Windows or macOS keys).</summary>
        public void SetRemoteSystemId(RaSystemId systemId)
        {
        }
    }
}
