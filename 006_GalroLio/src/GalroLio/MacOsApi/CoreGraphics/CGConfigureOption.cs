/*
 * Chooses how long a display configuration change lasts, as plain values 0 to 2 rather than
 * combinable flags.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGConfigureOption : uint
    {
        ForAppOnly = 0,
        ForSession = 1,
        Permanently = 2,
    }
}
