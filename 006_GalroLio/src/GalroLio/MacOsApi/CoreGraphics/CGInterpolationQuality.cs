/*
 * Interpolation levels; Medium is 4 and High is 3, so comparing values numerically does not rank
 * quality.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGInterpolationQuality : int
	{
        Default = 0,
        None = 1,
        Low = 2,
        High = 3,
        Medium = 4
	}
}
