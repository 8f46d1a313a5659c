using System.Runtime.InteropServices;
using GalroLio.MacOsApi.CoreGraphics;

namespace App.Interop;

/// <summary>
/// CoreGraphics entry points for listing displays, reading their size and modes, changing modes and
/// watching for reconfiguration.
/// </summary>
public class DisplayNative
{
    private const string DisplayKeyPrefix = "CGDisplay";

    public const string ResolutionKey = "kCGDisplayResolution";

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGMainDisplayID")]
    public static extern uint MainDisplayId();

    /// <summary>
    /// activeDisplays must point to room for maxDisplays 32-bit ids and displayCount to one 32-bit
    /// int; passing a zero buffer with zero max returns only the count.
    /// </summary>
    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGGetActiveDisplayList")]
    public static extern CGError GetActiveDisplayList(uint maxDisplays, nint activeDisplays, nint displayCount);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayScreenSize")]
    public static extern CoreFoundation.Dimensions GetScreenSize(uint display);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayBounds")]
    public static extern CoreFoundation.Rect GetBounds(uint display);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayPixelsWide")]
    public static extern int GetPixelsWide(uint display);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayPixelsHigh")]
    public static extern int GetPixelsHigh(uint display);

    /// <summary>
    /// The returned mode is owned by the caller and must be passed to ReleaseDisplayMode once it is
    /// no longer needed.
    /// </summary>
    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayCopyDisplayMode")]
    public static extern nint CopyDisplayMode(uint display);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayModeRelease")]
    public static extern void ReleaseDisplayMode(nint mode);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayModeGetWidth")]
    public static extern int GetDisplayModeWidth(nint mode);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayModeGetHeight")]
    public static extern int GetDisplayModeHeight(nint mode);

    /// <summary>
    /// The returned array is owned by the caller and must be freed with CfObject.Release.
    /// </summary>
    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayCopyAllDisplayModes")]
    public static extern nint CopyAllDisplayModes(uint display, nint options);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGBeginDisplayConfiguration")]
    public static extern CGError BeginConfiguration(nint config);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGConfigureDisplayWithDisplayMode")]
    public static extern CGError ConfigureDisplayMode(nint config, uint display, nint mode, nint options);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGCompleteDisplayConfiguration")]
    public static extern CGError CompleteConfiguration(nint config, Kind option);

    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGCancelDisplayConfiguration")]
    public static extern CGError CancelConfiguration(nint config);
    
    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayRegisterReconfigurationCallback")]
    public static extern CGError RegisterReconfigurationCallback(DisplayNative.ReconfigurationCallback callback, nint userInfo);
    
    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayRemoveReconfigurationCallback")]
    public static extern CGError RemoveReconfigurationCallback(ReconfigurationCallback callback, nint userInfo);
    
    [DllImportAttribute("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint="CGDisplayIsAsleep")]
    public static extern bool IsAsleep(uint display);

    /// <summary>
    /// Called once before and once after each display change; flags tell which phase and what
    /// changed.
    /// </summary>
    public delegate void ReconfigurationCallback(uint display, DisplayChangeFlags flags, nint userInfo);
}
