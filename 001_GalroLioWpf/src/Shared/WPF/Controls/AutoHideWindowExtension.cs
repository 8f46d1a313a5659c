/*
 * Extension setters that pass KeepWindowOpen and IsPinned through to a window only when it is an
 * AutoExpandPanel. Any other window is left untouched.
 */
using System.Reflection;
using System.Windows;

namespace GalroLio.Wpf.Shared.WPF.Controls;

[Obfuscation(Exclude = true, ApplyToMembers = true)]
public static class AutoHideWindowExtension
{
    public static void SetKeepWindowOpen(this Window window, bool value)
    {
        if (window is AutoExpandPanel autoHideWindow)
            autoHideWindow.KeepWindowOpen = value;
    }

    public static void SetIsPinned(this Window window, bool value)
    {
        if (window is AutoExpandPanel autoHideWindow)
            autoHideWindow.IsPinned = value;
    }
}
