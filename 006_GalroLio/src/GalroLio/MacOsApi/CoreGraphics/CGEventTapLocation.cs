/*
 * Names the three points where an event tap can be installed.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGEventTapLocation : uint
    {
        HIDEventTap = 0, 
        SessionEventTap = 1, 
        AnnotatedSessionEventTap = 2
    }
}
