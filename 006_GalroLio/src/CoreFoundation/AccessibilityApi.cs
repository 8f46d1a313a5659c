using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace CoreFoundation
{
    public class AccessibilityApi
    {
        /// <summary>
        /// Reports whether this process may use the accessibility API; no prompt is shown.
        /// </summary>
        [DllImport("/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices")]
        public static extern  bool AXIsProcessTrusted();

        // http://developer.apple.com/library/mac/#samplecode/UIElementInspector/Listings/UIElementInspector_UIElementInspectorAppDelegate_m.html#//apple_ref/doc/uid/DTS40009186-UIElementInspector_UIElementInspectorAppDelegate_m-DontLinkElementID_5
        // The following value is kAXTrustedCheckOptionPrompt from the header file, but this symbol cannot be consumed directly, so
        // the string is used instead.
        public const string TrustedCheckOptionPrompt = "AXTrustedCheckOptionPrompt";

        /// <summary>
        /// Takes an options dictionary; pass TrustedCheckOptionPrompt as a key to allow a prompt.
        /// </summary>
        [DllImport("/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices")]
        public static extern bool AXIsProcessTrustedWithOptions(IntPtr aDictRef);
    }
}
