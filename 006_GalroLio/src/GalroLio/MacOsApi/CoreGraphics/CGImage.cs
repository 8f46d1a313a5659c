using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreGraphics;
//CGImage Reference
//https://developer.apple.com/documentation/coregraphics/cgimage?language=objc
//PROTOTYPE:
//extern CGImageRef CGWindowListCreateImage ( CGRect screenBounds, CGWindowListOption listOption, CGWindowID windowID, CGWindowImageOption imageOption);
public class CGImage
{
    /// <summary>
    /// The caller owns the returned image and releases it with CGImageRelease. The result is zero
    /// when the capture fails.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGWindowListCreateImage")]
    public static extern nint CGWindowListCreateImage(CGRect screenBounds, CGWindowListOption listOption, uint windowID, CGWindowImageOption imageOption);

    /// <summary>
    /// The image must not be used after this call.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGImageRelease")]
    public static extern void CGImageRelease(nint image);

    // Bitmap Graphics Context

    // PROTOTYPE: CGContextRef CGBitmapContextCreate(void *data, size_t width, size_t height, size_t bitsPerComponent, size_t bytesPerRow, CGColorSpaceRef colorspace, uint32_t bitmapInfo);
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGBitmapContextCreate")]
    public static extern nint CGBitmapContextCreate(nint data, int width, int height, int bitsPerComponent, int bytesPerRow, nint colorSpaceRef, uint bitmapInfo);

    /// <summary>
    /// Sets how scaled drawing into the context is sampled, which trades speed for quality.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGContextSetInterpolationQuality")]
    public static extern nint CGContextSetInterpolationQuality(nint contextRef, CGInterpolationQuality interpolationQuality);

    //PROTOTYPE: void CGContextRelease ( CGContextRef c);
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGContextRelease")]
    public static extern void CGContextRelease(nint contextRef);

    // PROTOTYPE: void CGContextDrawImage(CGContextRef c, CGRect rect, CGImageRef image);
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGContextDrawImage")]
    public static extern void CGContextDrawImage(nint contextRef, CGRect rect, nint imageRef);
    //This function creates a new device-dependent RGB color space for the
    //main display.

    // PROTOTYPE: CGColorSpaceRef CGColorSpaceCreateDeviceRGB (  );
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGColorSpaceCreateDeviceRGB")]
    public static extern nint CGColorSpaceCreateDeviceRGB();

    // PROTOTYPE: void CGColorSpaceRelease ( CGColorSpaceRef space);
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGColorSpaceRelease")]
    public static extern void CGColorSpaceRelease(nint colorSpaceRef);

}
