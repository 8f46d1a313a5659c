/*
 * Queries and captures macOS displays through CoreGraphics. It counts active displays, lists their
 * IDs, reads the current mode size and all available mode sizes, captures a display's on-screen
 * content as raw pixel bytes, and reports whether a display is asleep. Native results land in
 * PinnedPointer buffers, and copied or created CoreGraphics objects are released in finally
 * blocks. Most methods pass failures to ExHelper and return a neutral result (0, an empty list, a
 * default size or null) instead of throwing. The private GetAllDisplayModes helper is also used by
 * the nested ResolutionChanger class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using GalroLio.MacOsApi.CoreFoundation;
using GalroLio.MacOsApi.CoreGraphics;
using Exception = System.Exception;

namespace GalroLio.MacOsApi
{
    public partial class Displays
    {
        private const string ClsName = "Display";
        /// <summary>
        /// Upper bound on display IDs requested from CGGetActiveDisplayList. GetIds sizes its ID
        /// buffer from it, at four bytes per ID.
        /// </summary>
        private const int MaxDisplays = 10;

        public static int GetCount()
        {
            var clsName = $"{ClsName}.GetCount";

            using (var result = new PinnedPointer( 4 ))
            {
                try
                {
                    // Passing a null list pointer asks only for the number of active displays,
                    // which is written as a 32-bit value into the four-byte buffer.
                    var status = CGDisplay.CGGetActiveDisplayList(
                        MaxDisplays,
                        IntPtr.Zero,
                        result.Ptr);
                    ObjHelper.CheckCondition( status == CGError.Success, $"CGGetActiveDisplayList error {status}" );

                    return BitConverter.ToInt32( result.Buffer, 0 );
                }
                catch (Exception ex)
                {
                    ExHelper.HandleError( clsName, ex );
                    // Any failure, including a non-success status that CheckCondition turns into
                    // an exception, is logged and reported as zero displays.
                    return 0;
                }
            }
        }

        public static List<uint> GetIds()
        {
            var clsName = $"{ClsName}.GetIds";

            var result = new List<uint>();

            using (var count = new PinnedPointer( 4 ))
            using (var ids = new PinnedPointer( MaxDisplays * 4 ))
            {
                try
                {
                    var status = CGDisplay.CGGetActiveDisplayList(
                        MaxDisplays,
                        ids.Ptr,
                        count.Ptr);
                    ObjHelper.CheckCondition( status == CGError.Success, $"CGGetActiveDisplayList error {status}" );

                    var countValue = BitConverter.ToInt32( count.Buffer, 0 );
                    for (var i = 0; i < countValue; i++)
                    {
                        // Each display ID is a 32-bit value at byte offset i * 4 in the ID buffer.
                        result.Add( (uint)BitConverter.ToInt32( ids.Buffer, i * 4 ) );
                    }
                }
                catch (Exception ex)
                {
                    // On failure the list is returned with whatever was collected so far.
                    ExHelper.HandleError( clsName, ex );
                }

                return result;
            }
        }

        public static CGSize GetModeSize(uint displayId)
        {
            var clsName = $"{ClsName}.GetModeSize";

            var sizeResult = new CGSize();
            var curDisplayModeRef = IntPtr.Zero;

            try
            {
                // The mode is a copy owned by this method, hence the release in finally. A zero
                // reference makes CheckReference throw, and the default zero size is returned.
                curDisplayModeRef = CGDisplay.CGDisplayCopyDisplayMode( displayId );
                ObjHelper.CheckReference( curDisplayModeRef, "CGDisplayCopyDisplayMode returned zero" );

                sizeResult.Width = CGDisplay.CGDisplayModeGetWidth( curDisplayModeRef );
                sizeResult.Height = CGDisplay.CGDisplayModeGetHeight( curDisplayModeRef );
            }
            catch (Exception ex)
            {
                ExHelper.HandleError( clsName, ex );
            }
            finally
            {
                ObjHelper.Release( curDisplayModeRef );
            }

            return sizeResult;
        }

        public static List<CGSize> GetAllResolutions(uint displayId)
        {
            var clsName = $"{ClsName}.GetAllResolutions";

            var sizeResult = new List<CGSize>();
            var allDisplayModes = IntPtr.Zero;

            try
            {
                allDisplayModes = GetAllDisplayModes( displayId );
                ObjHelper.CheckReference( allDisplayModes, "GetAllDisplayModes returned zero" );

                var count = CFArray.CFArrayGetCount( allDisplayModes );
                for (var i = 0; i < count; i++)
                {
                    // Elements are read from the array without taking ownership, so only the array
                    // itself is released. Zero entries are skipped with a warning rather than
                    // ending the loop.
                    var displayModeRef = CFArray.CFArrayGetValueAtIndex( allDisplayModes, i );
                    if (displayModeRef == IntPtr.Zero)
                    {
                        ExHelper.HandleWarning( clsName, $"CFArrayGetValueAtIndex({i}) returned zero" );
                        continue;
                    }

                    sizeResult.Add(
                        new CGSize()
                        {
                            Width = CGDisplay.CGDisplayModeGetWidth( displayModeRef ),
                            Height = CGDisplay.CGDisplayModeGetHeight( displayModeRef )
                        } );
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError( clsName, ex );
            }
            finally
            {
                ObjHelper.Release( allDisplayModes );
            }

            return sizeResult;
        }

        private static IntPtr GetAllDisplayModes(uint displayId)
        {
            var clsName = $"{ClsName}.GetAllDisplayModes";

            // The options dictionary maps this key to a CFBoolean true and is passed to
            // CGDisplayCopyAllDisplayModes. The key and the dictionary are released after the
            // call, while the returned array belongs to the caller.
            var allDisplayModePropertyKey = CFStringHelper.CreateCfStringAscii( "kCGDisplayResolution" );
            var allDisplayModePropertyValue = ConnectHelperObjC.GetCFBooleanRef( true );

            var cfKeys = new[] { allDisplayModePropertyKey };
            var cfValues = new[] { allDisplayModePropertyValue };

            var options = CFDictionaryHelper.Create( cfKeys, cfValues );
            ObjHelper.CheckReference( options, "CFDictionaryCreate returned zero" );

            var allDisplayModes = IntPtr.Zero;

            try
            {
                allDisplayModes = CGDisplay.CGDisplayCopyAllDisplayModes( displayId, options );
                ObjHelper.CheckReference( allDisplayModes, "CGDisplayCopyAllDisplayModes returned zero" );
            }
            catch (Exception ex)
            {
                // After an error, allDisplayModes is returned as it stands, and callers check it
                // for zero.
                ExHelper.HandleError( clsName, ex );
            }
            finally
            {
                ObjHelper.Release( options, allDisplayModePropertyKey );
            }

            return allDisplayModes;
        }

        public static byte[] GetScreenshot(uint displayId, int bitsPerPixel, System.Drawing.Size size)
        {
            var clsName = $"{ClsName}.GetScreenshot";

            var imageRef = IntPtr.Zero;

            try
            {
                // Captures the on-screen windows clipped to the display's bounds, with window ID 0
                // as the reference window.
                imageRef = CGImage.CGWindowListCreateImage(
                    CGDisplay.CGDisplayBounds( displayId ),
                    CGWindowListOption.OnScreenAboveWindow,
                    0,
                    CGWindowImageOption.Default );
                ObjHelper.CheckReference( imageRef, "CGWindowListCreateImage returned zero" );

                return ImageToByteArray( imageRef, bitsPerPixel, size );
            }
            catch (Exception ex)
            {
                ExHelper.HandleError( clsName, ex );
                return null;
            }
            finally
            {
                // The image is released after ImageToByteArray has copied its pixels, and also
                // when conversion throws; the caught error then yields null.
                if (imageRef != IntPtr.Zero)
                {
                    CGImage.CGImageRelease( imageRef );
                }
            }
        }

        private static byte[] ImageToByteArray(IntPtr imageRef, int bitsPerPixel, System.Drawing.Size dstSize)
        {
            var pixelCount = dstSize.Width * dstSize.Height;

            int bitsPerDstComponent;
            uint bitmapInfoOption;
            var bitsPerDstPixel = bitsPerPixel;
            // bitsPerPixel picks the bitmap format. 16 gives 5-bit components in a 16-bit pixel,
            // and 32 gives 8-bit components in a 32-bit pixel. 24 is rendered as 32 and packed to
            // three bytes afterwards. Any other value throws, which GetScreenshot turns into null.
            switch (bitsPerPixel)
            {
                case 16:
                    bitsPerDstComponent = 5;
                    bitmapInfoOption = 0x1000u + 6u; // kCGBitmapByteOrder16Little + kCGImageAlphaNoneSkipFirst
                    break;
                case 24:
                case 32:
                    if (bitsPerPixel == 24)
                    {
                        bitsPerDstPixel = 32;
                    }

                    bitsPerDstComponent = 8;
                    bitmapInfoOption = 0x2000u + 5u; // kCGBitmapByteOrder32Little + kCGImageAlphaNoneSkipLast
                    break;
                default:
                    throw new Exception( $"Unsupported bpp {bitsPerPixel}" );
            }

            // Rounds the row size up to a multiple of four bytes. For width 1366 at 32 bits this
            // gives 5464, and at 16 bits (1366*16+31)/32*4 = 2732.
            var bytesPerRowSrc = (dstSize.Width * bitsPerDstPixel + 31) / 32 * 4;
            var numBytes = dstSize.Height * bytesPerRowSrc;

            using (var ppData = new PinnedPointer( numBytes ))
            {
                var colorSpace = IntPtr.Zero;
                var context = IntPtr.Zero;

                try
                {
                    colorSpace = CGImage.CGColorSpaceCreateDeviceRGB();

                    context = CGImage.CGBitmapContextCreate(
                        ppData.Ptr,
                        dstSize.Width,
                        dstSize.Height,
                        bitsPerDstComponent,
                        bytesPerRowSrc,
                        colorSpace,
                        bitmapInfoOption);
                    ObjHelper.CheckReference( context, "CGBitmapContextCreate returned zero" );

                    var rectDraw = new CGRect
                    {
                        Size = new CGSize
                        {
                            Width = dstSize.Width,
                            Height = dstSize.Height
                        }
                    };
                    // Drawing into a rectangle at the origin with the destination size scales the
                    // capture to dstSize and renders it into ppData in the format chosen above.
                    CGImage.CGContextDrawImage( context, rectDraw, imageRef );
                }
                finally
                {
                    // The context and color space are released here, but the pixels stay in ppData
                    // for the copy below.
                    ObjHelper.Release( context, colorSpace );
                }

                byte[] data;
                if ((bitsPerPixel == 24) && (bitsPerDstPixel == 32))
                {
                    // Packed 24-bit rows are also padded to four bytes. Width 1366 gives
                    // (1366*24+31)/32*4 = 4100 bytes, two more than 3 * 1366.
                    var bytesPerRow = (dstSize.Width * bitsPerPixel + 31) / 32 * 4;
                    var dataLength = dstSize.Height * bytesPerRow;
                    data = new byte[dataLength];

                    var sw = Stopwatch.StartNew();

                    const int threadCount = 4;
                    var tasks = new Task[threadCount];
                    // Rows are split over four tasks, and the last task takes the remainder.
                    // Height 1081 gives 270 rows to each of the first three tasks and 271 to the
                    // last. With fewer than four rows, the first tasks get an empty range and the
                    // last copies everything.
                    var rowsPerThread = dstSize.Height / threadCount;
                    var extraRows = dstSize.Height % threadCount;
                    for (var i = 0; i < tasks.Length; i++)
                    {
                        // startRow and rows are declared inside the loop, so each lambda captures
                        // its own values rather than state shared across iterations.
                        var startRow = i * rowsPerThread;
                        var rows = rowsPerThread;

                        if (i == tasks.Length - 1)
                        {
                            rows += extraRows;
                        }

                        tasks[i] = Task.Run( () => Copy(startRow, startRow + rows - 1) );
                    }

                    Task.WaitAll( tasks );

                    sw.Stop();
                    Console.WriteLine( $"copy took {sw.ElapsedMilliseconds} ms" );

                    void Copy(int startRow, int endRow)
                    {
                        for (var y = startRow; y <= endRow; y++)
                        {
                            for (var x = 0; x < dstSize.Width; x++)
                            {
                                // Each 4-byte source pixel yields three bytes starting at its
                                // second byte, so the first byte of every source pixel is dropped.
                                Array.Copy(
                                    ppData.Buffer,
                                    y * bytesPerRowSrc + x * 4 + 1,
                                    data,
                                    y * bytesPerRow + x * 3,
                                    3);
                            }
                        }
                    }
                }
                else
                {
                    data = new byte[numBytes];

                    var sw = Stopwatch.StartNew();
                    // For 16 and 32 bits the rendered layout already matches the output layout, so
                    // the whole buffer is copied at once.
                    Array.Copy( ppData.Buffer, data, numBytes );
                    sw.Stop();
                    Console.WriteLine( $"copy took {sw.ElapsedMilliseconds} ms" );
                }

                return data;
            }
        }

        public static bool IsInSleepingMode(uint displayId = 0)
        {
            // Display ID 0 stands for the main display here.
            if (displayId == 0)
            {
                displayId = CGDisplay.CGMainDisplayID();
            }

            return CGDisplay.CGDisplayIsAsleep( displayId );
        }
    }
}
