using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.Carbon;
// TISCreateInputSourceList
public class TextInputSources
{
    // PROTOTYPE: NSString* const TISPropertyInputSourceID;
    public const string TISPropertyInputSourceID = "TISPropertyInputSourceID";

    // Localized name of an input source. Analogous to kTSMInputSourcePropertyLocalizedName.
    // PROTOTYPE: extern const CFStringRef TISPropertyLocalizedName;
    public const string TISPropertyLocalizedName = "TSMInputSourcePropertyLocalizedName";

    // CFStringRef containing the bundle identifier of this input source.
    // PROTOTYPE: extern const CFStringRef TISPropertyBundleID;
    public const string TISPropertyBundleID = "TSMInputSourcePropertyBundleID";

    // PROTOTYPE: extern TISInputSourceRef    TISCreateInputSourceList( CFDictionaryRef properties, Boolean includeAllInstalled);
    [DllImport("/System/Library/Frameworks/Carbon.framework/Carbon", EntryPoint = "TISCreateInputSourceList")]
    public static extern nint TISCreateInputSourceList(nint properties, bool includeAllInstalled);

    // PROTOTYPE: void*  TISGetInputSourceProperty( TISInputSourceRef inputSource, CFStringRef propertyKey);
    [DllImport("/System/Library/Frameworks/Carbon.framework/Carbon", EntryPoint = "TISGetInputSourceProperty")]
    public static extern nint TISGetInputSourceProperty(nint inputSource, nint cfKey);

    /// <summary>
    /// Returns an OSStatus; zero means success.
    /// </summary>
    [DllImport("/System/Library/Frameworks/Carbon.framework/Carbon", EntryPoint = "TISSelectInputSource")]
    public static extern int TISSelectInputSource(nint inputSource);

}
