/*
 * Selects whether scroll deltas count pixels or lines.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGScrollEventUnit : uint
    {
        Pixel = 0, Line = 1
    }
}
