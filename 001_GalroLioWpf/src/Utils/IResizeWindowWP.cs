/*
 * Lets a window report its shadow settings and raise ResizingWP through the NativeWP.ResizeHandler
 * delegate.
 */
using System.Windows;

namespace GalroLio.Wpf.Utils
{
    [System.Reflection.Obfuscation]
    public interface IResizeWindowWP
    {
        bool IsHasShadow { get; set; }
        bool IsBeforeResizeShadowEnabled { get; set; }
        event NativeWP.ResizeHandler ResizingWP;
    }
}
