/*
 * Binds Core Graphics display calls: listing displays and reading their size, bounds and pixel
 * dimensions; reading and switching display modes; and watching reconfiguration. Changing a mode
 * follows a fixed order: begin a configuration, configure each display with a mode, then complete
 * or cancel it. Display mode references come from Copy calls and must be released by the caller.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreGraphics;

public class CGDisplay
{
    private const string ClsName = "CGDisplay";

    public const string CGDisplayShowDuplicateLowResolutionModes = "kCGDisplayResolution";

    /// <summary>
    /// Id of the main display, usable as displayId in the calls below.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGMainDisplayID")]
    public static extern uint CGMainDisplayID();

    /// <summary>
    /// Both pointers must point to unmanaged memory: room for maxDisplays 32-bit display ids, and
    /// one 32-bit slot that receives how many were written.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGGetActiveDisplayList")]
    public static extern CGError CGGetActiveDisplayList(uint maxDisplays, nint activeDisplays, nint displayCount);

    /// <summary>
    /// Physical size in millimeters, unlike the point-based bounds and the pixel counts below.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayScreenSize")]
    public static extern CGSize CGDisplayScreenSize(uint displayId);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayBounds")]
    public static extern CGRect CGDisplayBounds(uint displayId);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayPixelsWide")]
    public static extern int CGDisplayPixelsWide(uint displayId);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayPixelsHigh")]
    public static extern int CGDisplayPixelsHigh(uint displayId);

    /// <summary>
    /// The returned mode is a copy owned by the caller and must be freed with CGDisplayModeRelease.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayCopyDisplayMode")]
    public static extern nint CGDisplayCopyDisplayMode(uint displayId);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayModeRelease")]
    public static extern void CGDisplayModeRelease(nint displayMode);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayModeGetWidth")]
    public static extern int CGDisplayModeGetWidth(nint displayMode);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayModeGetHeight")]
    public static extern int CGDisplayModeGetHeight(nint displayMode);

    // https://developer.apple.com/documentation/coregraphics/1455331-cgdisplaycopyalldisplaymodes?language=objc
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayCopyAllDisplayModes")]
    public static extern nint CGDisplayCopyAllDisplayModes(uint displayId, nint options);

    /// <summary>
    /// configRef points to a slot that receives the new configuration reference used by the calls
    /// below.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGBeginDisplayConfiguration")]
    public static extern CGError CGBeginDisplayConfiguration(nint configRef);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGConfigureDisplayWithDisplayMode")]
    public static extern CGError CGConfigureDisplayWithDisplayMode(nint config, uint displayId, nint displayMode, nint options);

    /// <summary>
    /// Applying the configuration ends it; after a failed step, cancel it instead so the
    /// configuration is discarded.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGCompleteDisplayConfiguration")]
    public static extern CGError CGCompleteDisplayConfiguration(nint config, CGConfigureOption option);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGCancelDisplayConfiguration")]
    public static extern CGError CGCancelDisplayConfiguration(nint config);

    /// <summary>
    /// The delegate is marshalled to a native function pointer, so it must stay referenced until
    /// removed; removal needs the same callback and userInfo pair.
    /// </summary>
    public delegate void CGDisplayReconfigurationCallBack(uint displayId, CGDisplayChangeSummaryFlags flags, nint userInfo);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayRegisterReconfigurationCallback")]
    public static extern CGError CGDisplayRegisterReconfigurationCallback(CGDisplayReconfigurationCallBack callback, nint userInfo);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayRemoveReconfigurationCallback")]
    public static extern CGError CGDisplayRemoveReconfigurationCallback(CGDisplayReconfigurationCallBack callback, nint userInfo);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayIsAsleep")]
    public static extern bool CGDisplayIsAsleep(uint displayId);
}
