using System.Runtime.InteropServices;

namespace CoreFoundation
{
    /// <summary>
    /// Loads AppKit so that Cocoa calls work from a process that is not a Cocoa application.
    /// </summary>
    public class AppKitLoader
    {
        // http://developer.apple.com/library/mac/#qa/qa2001/qa1168.html
        [DllImport("/System/Library/Frameworks/AppKit.framework/AppKit")]
        public static extern bool NSApplicationLoad();
    }
}
