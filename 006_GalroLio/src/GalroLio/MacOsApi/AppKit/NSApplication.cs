/*
 * Binds AppKit's NSApplicationLoad, which prepares AppKit for use and reports whether it
 * succeeded.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.AppKit;
//https://developer.apple.com/documentation/appkit/nsapplication
public class NSApplication
{
    [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit", EntryPoint = "NSApplicationLoad")]
    public static extern bool NSApplicationLoad();
}
