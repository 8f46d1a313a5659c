/*
 * None is uint.MaxValue, outside the 0 to 2 range used for real buttons.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGMouseButton : uint
    {
        None = 0xFFFFFFFF, 
        Left = 0, 
        Right = 1, 
        Center = 2
    }
}
