/*
 * Binds the accessibility permission checks that tell whether this process may use accessibility
 * features.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.ApplicationServices;

// https://developer.apple.com/documentation/applicationservices/axuielement_h/1444260-axisprocesstrusted?language=objc
public class AXUIElement
{
    /// <summary>
    /// Key name as a managed string; it must become a CFString key in the dictionary passed as
    /// options below.
    /// </summary>
    public const string AXTrustedCheckOptionPrompt = "AXTrustedCheckOptionPrompt";

    [DllImport("/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices", EntryPoint = "AXIsProcessTrusted")]
    public static extern bool AXIsProcessTrusted();

    [DllImport("/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices", EntryPoint = "AXIsProcessTrustedWithOptions")]
    public static extern bool AXIsProcessTrustedWithOptions(nint options);

  } 
