// Stand-in for the app's Win32 icon calls (user32 GetIconInfo/CreateIconIndirect, which turn a bitmap and
// a hotspot into a cursor handle), which the first commit doesn't hold and which are Windows'. Here no
// icon handle is made: the remote side's custom cursors aren't shown (the standard ones are).
using System;

namespace GalroLio.WinApi
{
    public static class WinApiGraphics
    {
        public struct IconInfo
        {
            public bool FIcon;
            public int XHotspot;
            public int YHotspot;
            public IntPtr MaskBitmap;
            public IntPtr ColorBitmap;
        }

        public static bool GetIconInfo(IntPtr iconHandle, out IconInfo iconInfo)
        {
            iconInfo = default;
            return false;
        }

        public static IntPtr CreateIconIndirect(ref IconInfo iconInfo) => IntPtr.Zero;
    }
}
