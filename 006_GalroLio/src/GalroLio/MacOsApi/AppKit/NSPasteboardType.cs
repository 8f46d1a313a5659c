// https://developer.apple.com/documentation/appkit/nspasteboard/pasteboardtype
// https://developer.apple.com/documentation/appkit/nspasteboard.pasteboardtype/1527343-string
// https://developer.apple.com/documentation/appkit/nspasteboard.pasteboardtype/2430364-url
// https://developer.apple.com/documentation/appkit/nspasteboard.pasteboardtype/1523850-fileurl

namespace GalroLio.MacOsApi.AppKit;

/// <summary>
/// Pasteboard type names as Uniform Type Identifier strings; each is a managed string and must
/// become an NSString or CFString before a native pasteboard call takes it.
/// </summary>
public class NSPasteboardType
{
    public const string TypeString = "public.utf8-plain-text";
    public const string TypeURL = "public.url";
    public const string TypeFileURL = "public.file-url";
}
