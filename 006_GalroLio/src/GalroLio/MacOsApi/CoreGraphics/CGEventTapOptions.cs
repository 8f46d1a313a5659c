/*
 * Default is zero, so a tap made with default options is not ListenOnly.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGEventTapOptions : uint
    {
        Default  = 0x00000000,
        ListenOnly = 0x00000001
    }
}
