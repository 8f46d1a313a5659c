using System;
using System.Runtime.InteropServices;

namespace CoreFoundation
{
    /// <summary>
    /// These keys are names and must be converted to native string objects before they are used as
    /// dictionary or property keys.
    /// </summary>
    public class InputSourceApi
    {
        // TIS input sources: 
        public const string PropertyInputSourceIdKey = "TISPropertyInputSourceID";
        public const string LocalizedNameKey = "TSMInputSourcePropertyLocalizedName";
        public const string BundleIdKey = "TSMInputSourcePropertyBundleID";

        /// <summary>
        /// The returned list is created by the call, so the caller owns it.
        /// </summary>
        [DllImport("/System/Library/Frameworks/Carbon.framework/Carbon")]
        public static extern IntPtr TISCreateInputSourceList(IntPtr aDictRef, bool aBool);

        [DllImport("/System/Library/Frameworks/Carbon.framework/Carbon")]
        public static extern IntPtr TISGetInputSourceProperty(IntPtr aNSDictionaryRef, IntPtr aKeyRef);

        /// <summary>
        /// Returns a status code where zero means success.
        /// </summary>
        [DllImport("/System/Library/Frameworks/Carbon.framework/Carbon")]
        public static extern int TISSelectInputSource(IntPtr aNSDictionaryRef);
    }
}
