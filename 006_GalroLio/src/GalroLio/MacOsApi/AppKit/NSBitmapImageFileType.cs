/*
 * Gives native bitmap file type codes names. The values run 0 to 5 in order, so reordering them
 * changes the numbers passed to native code.
 */
namespace GalroLio.MacOsApi.AppKit
{
    public enum NSBitmapImageFileType : uint
    {
        TIFF, BMP, GIF, JPEG, PNG, JPEG2000
    }
}
