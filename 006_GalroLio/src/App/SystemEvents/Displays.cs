using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using CoreFoundation;
using App.Interop;
using GalroLio.MacOsApi.CoreGraphics;

namespace App.SystemEvents
{
    public class Displays
    {
        /// <summary>
        /// Wraps one display configuration transaction: StartChanges, then any number of
        /// SetResolution calls, then CompleteChanges to commit or cancel. SetResolution and
        /// CompleteChanges return false unless StartChanges succeeded first.
        /// </summary>
        public class ResolutionChanger
        {
            private const string ClassName = "ResolutionChanger";
            
            private NativeBuffer configRefBuffer;
            private IntPtr configRef;
            private bool started;

            public bool StartChanges() {
                string tag = "ResolutionChanger.StartChanges";

                // A second call while a transaction is open reuses it instead of beginning
                // another.
                if (started) {
                    return true;
                }

                try {
                    configRefBuffer = new NativeBuffer(IntPtr.Size);
                    var error = DisplayNative.BeginConfiguration(configRefBuffer.pk);
                    if (error != CGError.Success) {
                        ErrorLogger.Warn(tag, $"CGBeginDisplayConfiguration error {error}");
                        return false;
                    }
                    // The buffer receives the configuration reference. Reading it as Int64 assumes
                    // 64-bit pointers.
                    configRef = new IntPtr(BitConverter.ToInt64(configRefBuffer.pj, 0));
                    started = true;
                }
                catch (Exception e) {
                    ErrorLogger.Error(tag, e);
                    return false;
                }
                return true;
            }

            public bool SetResolution(uint displayId, Dimensions mode) {
                var tag = "ResolutionChanger.SetResolution";
                
                if (!started) {
                    ErrorLogger.Warn(tag, "StartChanges not invoked");
                    return false;
                }

                var displayMode = IntPtr.Zero;
                var supported = false;
                IntPtr someDisplayModes = IntPtr.Zero;

                try {
                    someDisplayModes = Displays.GetAllDisplayModes(displayId);
                    NativeGuard.AssertValid(someDisplayModes, "CGDisplayCopyAllDisplayModes returned zero");

                    var count = CfArrayNative.GetCount(someDisplayModes);

                    // The first mode whose width and height both match wins. No other mode
                    // property is compared.
                    for (var i = 0; i < count; i++) {
                        displayMode = CfArrayNative.GetValueAtIndex(someDisplayModes, i);
                        NativeGuard.AssertValid(displayMode, "CFArrayGetValueAtIndex returned zero");

                        if (DisplayNative.GetDisplayModeWidth(displayMode) == mode.Width && DisplayNative.GetDisplayModeHeight(displayMode) == mode.Height) {
                            supported = true;
                            break;
                        }
                    }
                }
                catch (Exception e) {
                    // An exception here leaves supported false, so it is reported as an
                    // unsupported resolution.
                    ErrorLogger.Error($"{tag}.1", e);
                }
                finally {
                    if (!supported) {
                        NativeGuard.ReleaseIfValid(someDisplayModes);
                    }
                }

                if (!supported) {
                    ErrorLogger.Warn(tag, "resolution not supported");
                    return false;
                }

                try {
                    var error = DisplayNative.ConfigureDisplayMode(configRef, displayId, displayMode, IntPtr.Zero);
                    if (error != CGError.Success) {
                        ErrorLogger.Warn(tag, $"CGBeginDisplayConfiguration error {error}");
                        return false;
                    }
                }
                catch (Exception e) {
                    ErrorLogger.Error($"{tag}.2", e);
                    return false;
                }
                finally {
                    NativeGuard.ReleaseIfValid(someDisplayModes);
                }
                return true;
            }
            
            /// <summary>
            /// commit true applies the queued changes, passing kind through to the complete call.
            /// commit false discards them.
            /// </summary>
            public bool CompleteChanges(bool commit, Kind kind) {
                if (!started) {
                    return false;
                }

                var tag = "ResolutionChanger.CompleteChanges";
                
                try {
                    CGError error;
                    if (commit) {
                        error = DisplayNative.CompleteConfiguration(configRef, kind);
                        if (error != CGError.Success) {
                            ErrorLogger.Warn(tag, $"CGCompleteDisplayConfiguration error {error}");
                        }
                    }
                    else {
                        error = DisplayNative.CancelConfiguration(configRef);
                        if (error != CGError.Success) {
                            ErrorLogger.Warn(tag, $"CGCancelDisplayConfiguration error {error}");
                        }
                    }

                    return error == CGError.Success;
                }
                catch (Exception e) {
                    ErrorLogger.Error(tag, e);
                    return false;
                }
                finally {
                    // State is reset even when complete or cancel fails, so the next StartChanges
                    // begins a fresh transaction.
                    configRefBuffer?.Dispose();
                    configRefBuffer = null;
                    started = false;
                }
            }
        }
        
        /// <summary>
        /// Shared by the copy jobs. pixelBuffer holds the drawn rows at bytesPerRow, and pixelBytes
        /// receives packed rows at rowStride.
        /// </summary>
        private class ScreenshotContext
        {
            public NativeBuffer pixelBuffer;
            public int bytesPerRow;
            public byte[] pixelBytes;
            public Size size;
            public int rowStride;

            /// <summary>
            /// Both row bounds are inclusive.
            /// </summary>
            internal void CopyRows(int firstRow, int lastRow) {
                for (int y = firstRow; y <= lastRow; y++) {
                    for (var i = 0; i < size.Width; i++) {
                        // Copies bytes 1 to 3 of each 4-byte source pixel and drops byte 0, so a
                        // 32-bit row becomes a 24-bit row. Example: pixel 2 of row y is read from
                        // y*bytesPerRow + 9 and written at y*rowStride + 6.
                        Array.Copy(pixelBuffer.pj, y*bytesPerRow + i*4 + 1, pixelBytes, y*rowStride + i*3, 3);
                    }
                }
            }
        }

        private class CopyRowsJob
        {
            public int startRow;
            public int rowCount;
            public ScreenshotContext context;
            
            /// <summary>
            /// A rowCount of 0 copies nothing, because the last row then falls before the first.
            /// </summary>
            internal void Run() {
                context.CopyRows(startRow, startRow+rowCount-1);
            }
        }

        private const string ClassName = "Display";
        /// <summary>
        /// GetDisplayIds sizes its id buffer as 10 * 4 bytes, so this limit and that size must
        /// change together.
        /// </summary>
        private const int MaxDisplays = 10;

        public static int GetDisplayCount() {
            var tag = "Display.GetCount";
            
            using (NativeBuffer countBuffer = new NativeBuffer(4)) {
                try {
                    // A null id list makes the call report only the count.
                    var error = DisplayNative.GetActiveDisplayList(MaxDisplays, IntPtr.Zero, countBuffer.pk);
                    NativeGuard.Require(error == CGError.Success, $"CGGetActiveDisplayList error {error}");
                    return BitConverter.ToInt32(countBuffer.pj, 0);
                }
                catch (Exception e) {
                    ErrorLogger.Error(tag, e);
                    // A result of 0 means failure as well as no displays.
                    return 0;
                }
            }
        }

        public static List<uint> GetDisplayIds() {
            var tag = "Display.GetIds";

            using (var someDisplayCount = new NativeBuffer(4))
            using (var someDisplayIds = new NativeBuffer(10 * 4)) {
                List<uint> ids = new List<uint>();

                try {
                    var error = DisplayNative.GetActiveDisplayList((uint)MaxDisplays, someDisplayIds.pk, someDisplayCount.pk);
                    NativeGuard.Require(error == CGError.Success, $"CGGetActiveDisplayList error {error}");

                    var count = BitConverter.ToInt32(someDisplayCount.pj, 0);

                    for (var i = 0; i < count; i++) {
                        // Each display id takes 4 bytes in the buffer.
                        ids.Add((uint)BitConverter.ToInt32(someDisplayIds.pj, i * 4));
                    }
                }
                catch (Exception e) {
                    // On failure the list is returned as it stands, which is empty when the list
                    // call itself failed.
                    ErrorLogger.Error(tag, e);
                }

                return ids;
            }
        }

        public static Dimensions GetModeSize(uint displayId) {
            var tag = "Display.GetModeSize";

            Dimensions ret;
            ret = new Dimensions();

            var aDisplayMode = IntPtr.Zero;

            try {
                aDisplayMode = DisplayNative.CopyDisplayMode(displayId);
                NativeGuard.AssertValid(aDisplayMode, "CGDisplayCopyDisplayMode returned zero");

                ret.Width = DisplayNative.GetDisplayModeWidth(aDisplayMode);
                ret.Height = DisplayNative.GetDisplayModeHeight(aDisplayMode);
            }
            catch (Exception e) {
                ErrorLogger.Error(tag, e);
            }
            finally {
                NativeGuard.ReleaseIfValid(aDisplayMode);
            }
            // On failure this is the default Dimensions, since the fields are set only after a
            // valid mode is obtained.
            return ret;
        }

        public static List<Dimensions> GetAllResolutions(uint displayId) {
            var tag = "Display.GetAllResolutions";
            
            List<Dimensions> ret = new List<Dimensions>();
            
            var someDisplayModes = IntPtr.Zero;

            try {
                someDisplayModes = GetAllDisplayModes(displayId);
                NativeGuard.AssertValid(someDisplayModes, "CGDisplayCopyAllDisplayModes returned zero");

                var count = CfArrayNative.GetCount(someDisplayModes);

                for (var i = 0; i < count; i++) {
                    var aDisplayMode = CfArrayNative.GetValueAtIndex(someDisplayModes, i);

                    // Null entries are skipped with a warning, so the result can be shorter than
                    // the array. The entries are not de-duplicated.
                    if (aDisplayMode == IntPtr.Zero) {
                        ErrorLogger.Warn(tag, $"CFArrayGetValueAtIndex({i}) returned zero");
                        continue;
                    }

                    ret.Add(new Dimensions {
                        Width = DisplayNative.GetDisplayModeWidth(aDisplayMode),
                        Height = DisplayNative.GetDisplayModeHeight(aDisplayMode)
                    });
                }
            }
            catch (Exception e) {
                ErrorLogger.Error(tag, e);
            }
            finally {
                NativeGuard.ReleaseAll(new SingleItemList<IntPtr>(someDisplayModes));
            }
            return ret;
        }

        /// <summary>
        /// Returns IntPtr.Zero when the copy fails; that failure is logged, not thrown. The caller
        /// owns a non-zero result and must release it.
        /// </summary>
        private static IntPtr GetAllDisplayModes(uint displayId) {
            var tag = "Display.GetAllDisplayModes";
            
            var someDisplayModes = IntPtr.Zero;
            var resolutionKey = NativeStrings.CreateCfString("kCGDisplayResolution");
            IntPtr[] keys = {resolutionKey};
            IntPtr[] values = {NativeHelpers.A(true)};
            var options = CfDictionaries.CreateDictionary(keys, values);
            NativeGuard.AssertValid(options, "CFDictionaryCreate returned zero");

            try {
                someDisplayModes = DisplayNative.CopyAllDisplayModes(displayId, options);
                NativeGuard.AssertValid(someDisplayModes, "CGDisplayCopyAllDisplayModes returned zero");
            }
            catch (Exception e) {
                ErrorLogger.Error(tag, e);
            }
            finally {
                // The key string and options dictionary are released whether or not the copy
                // succeeded.
                NativeGuard.ReleaseAll(new ReadOnlyArrayList<IntPtr>(new[] {options, resolutionKey}));
            }
            return someDisplayModes;
        }

        /// <summary>
        /// Returns the display's pixels in the layout CopyImagePixels produces, or null on any
        /// failure. The image is released in every case.
        /// </summary>
        public static byte[] GetScreenshot(uint displayId, int bitsPerPixel, Size size) {
            var tag = "Display.GetScreenshot";
            
            var image = IntPtr.Zero;

            try {
                image = AuthorizationNative.A(DisplayNative.GetBounds(displayId), AuthRightsSet.Sg, 0, Options.None);
                NativeGuard.AssertValid(image, "CGWindowListCreateImage returned zero");
                return CopyImagePixels(image, bitsPerPixel, size);
            }
            catch (Exception e) {
                ErrorLogger.Error(tag, e);
                return null;
            }
            finally {
                if (image != IntPtr.Zero) {
                    AuthorizationNative.A(image);
                }
            }
        }
        
        /// <summary>
        /// Accepts only 16, 24 and 32 bits per pixel; any other value throws. 24 is drawn at 32 and
        /// packed to 3 bytes per pixel afterwards.
        /// </summary>
        private static byte[] CopyImagePixels(IntPtr image, int bitsPerPixel, Size size)
        {
            var context = new ScreenshotContext();
            context.size = size;
            
            byte sampleBitsPerSample;
            uint bitmapFormat;
            var actualBpp = bitsPerPixel;

            switch (bitsPerPixel) {
                case 16:
                    sampleBitsPerSample = 5;
                    bitmapFormat = 0x0006 | 0x1000;
                    break;
                case 24:
                case 32:
                    if (bitsPerPixel == 24) {
                        actualBpp = 32;
                    }
                    sampleBitsPerSample = 8;
                    bitmapFormat = 0x0005 | 0x2000;
                    break;
                default:
                    throw new Exception($"Unsupported bpp {bitsPerPixel}");
            }

            // Rows are rounded up to whole 32-bit words. Example: width 1365 at 16 bpp is 2730
            // bytes of data, padded to 2732.
            context.bytesPerRow = ((context.size.Width * actualBpp + 31) / 32) * 4;
            var imageBufferSize = context.size.Height * context.bytesPerRow;

            context.pixelBuffer = new NativeBuffer(imageBufferSize);

            try {
                var colorSpace = IntPtr.Zero;
                var bitmapContext = IntPtr.Zero;

                try {
                    colorSpace = AuthorizationNative.A();
                    bitmapContext = AuthorizationNative.A(context.pixelBuffer.pk, context.size.Width, context.size.Height,
                        sampleBitsPerSample, context.bytesPerRow,
                        colorSpace, bitmapFormat
                    );
                    NativeGuard.AssertValid(bitmapContext, "CGBitmapContextCreate returned zero");

                    var bounds = new Rect();
                    bounds.Size.Width = context.size.Width;
                    bounds.Size.Height = context.size.Height;
                    AuthorizationNative.A(bitmapContext, bounds, image);
                }
                finally {
                    // The bitmap context and color space are released once drawing ends; the
                    // pixels stay in pixelBuffer.
                    NativeGuard.ReleaseAll(new ReadOnlyArrayList<IntPtr>(new[] {bitmapContext, colorSpace}));
                }

                if (bitsPerPixel == 24 && actualBpp == 32) {
                    // Packed rows are padded to 4 bytes as well. Example: width 1366 at 24 bpp
                    // needs 4098 bytes, stored as 4100.
                    context.rowStride = ((context.size.Width*bitsPerPixel + 31) / 32) * 4;
                    var imageBufferSizeWithoutAlpha = context.size.Height * context.rowStride;

                    context.pixelBytes = new byte[imageBufferSizeWithoutAlpha];

                    var stopwatch = Stopwatch.StartNew();

                    var tasks = new Task[4];
                    // Splits the rows into four contiguous ranges, and the last task also takes
                    // the remainder. Example: height 1081 gives 270 rows per task, with the last
                    // starting at row 810 and taking 271. The ranges never overlap, so the tasks
                    // share pixelBytes without locking. With a height under 4, the last task gets
                    // every row.
                    var chunkSmall = context.size.Height / 4;
                    var chunkRemainder = context.size.Height % 4;
                    
                    for (int i = 0; i < tasks.Length; i++) {
                        var job = new CopyRowsJob();
                        job.context = context;
                        job.rowCount = chunkSmall;

                        if (i == tasks.Length - 1) {
                            job.rowCount += chunkRemainder;
                        }
                        
                        job.startRow = i * chunkSmall;
                        tasks[i] = Task.Run(job.Run);
                    }

                    Task.WaitAll(tasks);

                    stopwatch.Stop();
                    Console.WriteLine($"copy took {stopwatch.ElapsedMilliseconds} ms");
                }
                else {
                    // At 16 and 32 bpp the buffer is returned as drawn, row padding included:
                    // Height * bytesPerRow bytes.
                    context.pixelBytes = new byte[imageBufferSize];

                    var stopwatch = Stopwatch.StartNew();
                    Array.Copy(context.pixelBuffer.pj, context.pixelBytes, imageBufferSize);
                    stopwatch.Stop();
                    Console.WriteLine($"copy took {stopwatch.ElapsedMilliseconds} ms");
                }

                return context.pixelBytes;
            }
            finally {
                // The native buffer is freed here; the returned array is a managed copy.
                if (context.pixelBuffer != null) {
                    ((IDisposable) context.pixelBuffer).Dispose();
                }
            }
        }

        public static bool IsMain(uint displayId = 0) {
            // 0 stands for the main display.
            if (displayId == 0) {
                displayId = DisplayNative.MainDisplayId();
            }

            return DisplayNative.IsAsleep(displayId);
        }
    }
}
