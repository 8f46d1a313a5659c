/*
 * Binds the screen recording permission checks.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreGraphics;

public class CGPrivileges
{
    /// <summary>
    /// Only reports whether access is granted, without prompting the user.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGPreflightScreenCaptureAccess")]
    public static extern bool CGPreflightScreenCaptureAccess();

    /// <summary>
    /// May show the system prompt; returns whether access is granted.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGRequestScreenCaptureAccess")]
    public static extern bool CGRequestScreenCaptureAccess();
}
