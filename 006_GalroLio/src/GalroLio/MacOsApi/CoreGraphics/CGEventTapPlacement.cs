/*
 * Chooses whether a new event tap goes before or after existing ones.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGEventTapPlacement : uint
    {
        HeadInsert = 0,
        TailAppend = 1
    }
}
