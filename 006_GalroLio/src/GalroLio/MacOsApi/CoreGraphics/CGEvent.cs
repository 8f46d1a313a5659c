/*
 * Binds Quartz event services: creating mouse, keyboard and scroll events, reading and changing
 * their fields, posting them, and installing event taps whose callback sees events as they pass.
 * CGEventMask builds the 64-bit type mask a tap takes, with one bit per event type. A tap
 * reference is a Mach port, so it is scheduled by making a run loop source from it and adding that
 * to a run loop.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreGraphics;
// https://developer.apple.com/documentation/coregraphics/quartz_event_services?language=objc

public class CGEvent
{
    /// <summary>
    /// Events returned by the Create calls here are owned by the caller and must be released with
    /// CFRelease after posting or use.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventCreate")]
    public static extern nint CGEventCreate(nint source);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventCreateMouseEvent")]
    public static extern nint CGEventCreateMouseEvent(nint source, CGEventType eventType, CGPoint mouseCursorPosition, CGMouseButton mouseButton);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventSetType")]
    public static extern void CGEventSetType(nint cgEventRef, CGEventType type);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventGetLocation")]
    public static extern CGPoint CGEventGetLocation(nint cgEventRef);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventSetLocation")]
    public static extern void CGEventSetLocation(nint cgEventRef, CGPoint location);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventGetIntegerValueField")]
    public static extern long CGEventGetIntegerValueField(nint cgEventRef, CGEventField field);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventSetIntegerValueField")]
    public static extern void CGEventSetIntegerValueField(nint cgEventRef, CGEventField field, long value);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventSetFlags")]
    public static extern void CGEventSetFlags(nint cgEventRef, CGEventFlags flags);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventGetFlags")]
    public static extern CGEventFlags CGEventGetFlags(nint cgEventRef);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventCreateKeyboardEvent")]
    public static extern nint CGEventCreateKeyboardEvent(nint source, ushort virtualKey, bool keyDown);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventCreateScrollWheelEvent")]
    public static extern nint CGEventCreateScrollWheelEvent(nint source, CGScrollEventUnit units, uint wheelCount, int wheel1, int wheel2);

    /// <summary>
    /// Posts the event into the stream at the given tap location; the event still has to be
    /// released afterwards.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventPost")]
    public static extern void CGEventPost(CGEventTapLocation tap, nint cgEventRef);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGPostKeyboardEvent")]
    public static extern CGError CGPostKeyboardEvent(ushort charCode, ushort virtualKey, bool keyDown);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGPostMouseEvent")]
    public static extern CGError CGPostMouseEvent(CGPoint mouseCursorPosition, bool updateMouseCursorPosition, uint buttonCount, bool leftButtonDown, bool rightButtonDown);

    /// <summary>
    /// Returning the event ref passes it on, possibly changed; returning zero drops it from an
    /// active tap. The delegate must stay referenced while the tap exists.
    /// </summary>
    public delegate nint CGEventTapCallback(nint proxyRef, CGEventType eventType, nint cgEventRef, nint userDataRef);

    /// <summary>
    /// eventMask is a bit set of event types, such as one built by CGEventMask; the result is a
    /// Mach port reference, zero if the tap could not be created.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventTapCreate")]
    public static extern nint CGEventTapCreate(CGEventTapLocation tap, CGEventTapPlacement place, CGEventTapOptions options, ulong eventMask, CGEventTapCallback callback, nint userInfoRef);

    /// <summary>
    /// Turns the tap on or off; a tap the system has disabled must be re-enabled here.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventTapEnable")]
    public static extern void CGEventTapEnable(nint tap, bool enable);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventCreateSourceFromEvent")]
    public static extern nint CGEventCreateSourceFromEvent(nint cgEventRef);

    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGEventSourceGetSourceStateID")]
    public static extern CGEventSourceStateId CGEventSourceGetSourceStateID(nint cgEventRef);
}
/// <summary>
/// Builds event masks for CGEventTapCreate, one bit per CGEventType value.
/// </summary>
public class CGEventMask
{
    /// <summary>
    /// Sets bit number type in currentMask and keeps the bits already there: for a type whose value
    /// is 10, 1 &lt;&lt; 10 = 1024 is OR-ed in.
    /// </summary>
    public static void AppendType(ref ulong currentMask, CGEventType type)
    {
        var mask = (ulong)(1 << (int)type);
        currentMask |= mask;
    }

    /// <summary>
    /// Mask for key down and key up only, without flag-change events.
    /// </summary>
    public static ulong GetKeyboardMask()
    {
        ulong mask = 0;
        AppendType(ref mask, CGEventType.KeyDown);
        AppendType(ref mask, CGEventType.KeyUp);

        return mask;
    }

    /// <summary>
    /// Mask for movement, drags, presses and releases of the left, right and other buttons, and
    /// scroll wheel events.
    /// </summary>
    public static ulong GetMouseMask()
    {
        ulong mask = 0;
        AppendType(ref mask, CGEventType.MouseMoved);
        AppendType(ref mask, CGEventType.LeftMouseDown);
        AppendType(ref mask, CGEventType.LeftMouseUp);
        AppendType(ref mask, CGEventType.LeftMouseDragged);
        AppendType(ref mask, CGEventType.RightMouseDown);
        AppendType(ref mask, CGEventType.RightMouseUp);
        AppendType(ref mask, CGEventType.RightMouseDragged);
        AppendType(ref mask, CGEventType.OtherMouseDown);
        AppendType(ref mask, CGEventType.OtherMouseUp);
        AppendType(ref mask, CGEventType.OtherMouseDragged);
        AppendType(ref mask, CGEventType.ScrollWheel);

        return mask;
    }
}
