/*
 * Gives input event kinds the numbers native code uses; the numbering has gaps, with 8 and 9 and
 * 13 to 21 unused.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGEventType : uint
	{
        Null = 0, 
        LeftMouseDown = 1, 
        LeftMouseUp = 2, 
        RightMouseDown = 3, 
        RightMouseUp = 4, 
        MouseMoved = 5, 
        LeftMouseDragged = 6, 
        RightMouseDragged = 7, 
        KeyDown = 10, 
        KeyUp = 11, 
        FlagsChanged = 12, 
        ScrollWheel = 22, 
        TabletPointer = 23, 
        TabletProximity = 24, 
        OtherMouseDown = 25, 
        OtherMouseUp = 26,
        OtherMouseDragged = 27,
        /// <summary>
        /// These two values sit at the top of the uint range, uint.MaxValue minus 1 and
        /// uint.MaxValue. They report a disabled tap rather than user input.
        /// </summary>
        TapDisabledByTimeout = 0xFFFFFFFE, 
        TapDisabledByUserInput = 0xFFFFFFFF
	}
}
