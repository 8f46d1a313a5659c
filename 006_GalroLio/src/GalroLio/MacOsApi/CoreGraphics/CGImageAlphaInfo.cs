/*
 * Alpha channel layouts numbered 0 to 7 by position, which fit in CGBitmapInfo's AlphaInfoMask;
 * inserting a member would shift every later value.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGImageAlphaInfo : uint
	{
        None, 
		PremultipliedLast, 
		PremultipliedFirst, 
		Last, 
		First, 
		NoneSkipLast, 
		NoneSkipFirst, 
		Only,
	}
}
