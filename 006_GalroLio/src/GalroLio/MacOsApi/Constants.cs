/*
 * Collects the library names used in DllImport attributes. System frameworks are given as absolute
 * paths under /System/Library, while libc and the two native helper libraries are bare names that
 * the runtime resolves through its usual library search.
 */
namespace GalroLio.MacOsApi
{
    public class Constants
    {
        public const string LIBC = "libc";
        public const string CoreGraphicsLibrary = "/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics";
        public const string CoreFoundationLibrary = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
        public const string CoreServicesLibrary = "/System/Library/Frameworks/CoreServices.framework/CoreServices";
        public const string FoundationLibrary = "/System/Library/Frameworks/Foundation.framework/Foundation";
        public const string AppKitLibrary = "/System/Library/Frameworks/AppKit.framework/AppKit";
        public const string IOKitLibrary = "/System/Library/Frameworks/IOKit.framework/IOKit";
        public const string CarbonLibrary = "/System/Library/Frameworks/Carbon.framework/Carbon";
        public const string ApplicationServicesLibrary = "/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices";
        public const string PrivateLoginLibrary = "/System/Library/PrivateFrameworks/login.framework/login";

        /// <summary>
        /// ConnectHelperObjC repeats the HelperObjCLibrary value as a literal in its own DllImport
        /// attributes, so a rename here must also be made there.
        /// </summary>
        public const string HelperLibrary = "libConnectHelper";
        public const string HelperObjCLibrary = "libConnectHelperObjC";
    }
}
