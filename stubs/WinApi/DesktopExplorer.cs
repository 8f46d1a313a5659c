// Stand-in for the app's Windows desktop and Explorer calls (the desktop's icon list view: icon
// rectangles, positions, selection, auto-arrange, refresh; Explorer windows: the window under a point, the
// folder a window shows, selecting items in it): they are Windows' shell API, which this Linux machine
// doesn't have. This machine has no desktop icons or Explorer windows: nothing is placed or selected, no window is
// found under a point, none shows a folder.
using System;
using System.Collections.Generic;

namespace GalroLio.WinApi
{
    public static class WinApiWindows
    {
        public static void RefreshDesktopIcons()
        {
        }

        public static IntPtr WindowFromPoint(WinApiCommon.PointApi point) => IntPtr.Zero;
    }

    public static class WinApiExplorer
    {
        /// <summary>The desktop arranges its icons itself (there is none here to place by hand).</summary>
        public static bool DesktopIconsAutoArrangeIsSet() => true;

        public static void SetExplorerSelectedItems(List<string> paths)
        {
        }

        /// <summary>The folder an Explorer window (or the desktop) shows; null for none.</summary>
        public static string GetWindowDirectory(IntPtr windowHandle) => null;
    }

    /// <summary>
    /// The desktop's icons by index or name.
    /// </summary>
    public class DesktopItemsOperations
    {
        public struct IconRect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        public IconRect GetIconRect(int index) => default;

        public IconRect GetIconRect(string name) => default;

        public void SetIconPosition(string name, WinApiCommon.PointApi point)
        {
        }

        public void SelectIconNames(List<string> names, bool clearOthers)
        {
        }
    }
}
