using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using App.Interop;
using App.SystemEvents;

namespace CoreFoundation
{
    /// <summary>
    /// A lazily created singleton that reads and sets the desktop image for every screen. Every
    /// public method returns an empty list or false when initialization failed.
    /// </summary>
    public class WallpaperManager : CfConstantResolver
    {
        private const string Tag = "Wallpaper";

        private static WallpaperManager _instance;

        // NSWorkspace
        private IntPtr _workspaceClass;
        private IntPtr _sharedWorkspace;

        // NSScreen
        private IntPtr _screenClass;

        private IntPtr _urlClass;

        private bool _initialized;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static WallpaperManager Instance()
        {
            // Creation is not synchronized, so concurrent first calls can build more than one
            // instance.
            _instance ??= new WallpaperManager();
            return _instance;
        }

        private WallpaperManager()
        {
            try
            {
                _workspaceClass = ObjcRuntime.objc_getClass("NSWorkspace");
                NativeGuard.AssertValid(_workspaceClass, "NSWorkspace returned zero");

                _sharedWorkspace = MsgSend.objc_msgSend4(_workspaceClass, CfConstantResolver.ResolveCfConstant("sharedWorkspace"));
                NativeGuard.AssertValid(_sharedWorkspace, "sharedWorkspace returned zero");

                _screenClass = ObjcRuntime.objc_getClass("NSScreen");
                NativeGuard.AssertValid(_screenClass, "NSScreen returned zero");

                _initialized = true;
            }
            catch (Exception ex)
            {
                ErrorLogger.Error($"{Tag}.Ctor", ex);
            }
        }

        public List<string> GetImagePaths()
        {
            string nf = $"{Tag}.GetImages";
            List<string> images = new();
            // An uninitialized instance returns an empty list, which HasOnlySolidImages treats as
            // true.
            if (!_initialized) return images;

            try
            {
                foreach (IntPtr ptr in GetActiveScreens())
                {
                    var nsImageUrlPtr = MsgSend.objc_msgSend3(_sharedWorkspace, CfConstantResolver.ResolveCfConstant("desktopImageURLForScreen:"), ptr);
                    NativeGuard.AssertValid(nsImageUrlPtr, "desktopImageURLForScreen returned zero");

                    var imageUrl = MsgSend.objc_msgSend4(nsImageUrlPtr, CfConstantResolver.ResolveCfConstant("path"));
                    NativeGuard.AssertValid(imageUrl, "path returned zero");

                    images.Add(NativeStrings.FromNative(imageUrl));
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
                // The list is cleared on a partial failure, so callers get either every screen or
                // none.
                images.Clear();
            }

            return images;
        }

        /// <summary>
        /// Throws when the screen list cannot be read. The index loop keeps the order of the
        /// screens array, and SetImages relies on that order.
        /// </summary>
        private List<IntPtr> GetActiveScreens()
        {
            var nsScreensPtr = MsgSend.objc_msgSend4(_screenClass, CfConstantResolver.ResolveCfConstant("screens"));
            NativeGuard.AssertValid(nsScreensPtr, "screens returned zero");

            List<IntPtr> mActiveScreens = new();
            var count = CfArrayNative.GetCount(nsScreensPtr);
            for (int i = 0; i < count; i++)
            {
                var screen = CfArrayNative.GetValueAtIndex(nsScreensPtr, i);
                // This checks the array pointer, not the screen, so a zero screen entry is still
                // added.
                NativeGuard.AssertValid(nsScreensPtr, $"CFArrayGetValueAtIndex({i}) returned zero");
                mActiveScreens.Add(screen);
            }

            return mActiveScreens;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Global")]
        public bool HasOnlySolidImages(List<string> imagePaths = null)
        {
            imagePaths ??= GetImagePaths();

            if (imagePaths.Count == 0)
            {
                // no wallpapers
                return true;
            }

            // Matches on the directory name "solid colors" anywhere in the path, regardless of
            // case.
            return imagePaths.All(x => x.ToLower().Contains("solid colors"));
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "UnusedMember.Global")]
        public new bool ResolveCfConstant(string v)
        {
            return !string.IsNullOrEmpty(GetSolidColorPath(v));
        }

        private string GetSolidColorPath(string v)
        {
            string nf = $"{Tag}.GetSolidColor";
            try
            {
                // check that directory exists
                string solidColorsDir = "/System/Library/Desktop Pictures/Solid Colors";
                NativeGuard.Require(Directory.Exists(solidColorsDir), "Solid colors directory not found");

                // The name becomes "<v>.png". Example: "Black" maps to Solid Colors/Black.png.
                string fn = Path.Combine(solidColorsDir, v + ".png");
                if (!File.Exists(fn))
                {
                    ErrorLogger.Warning(nf, $"color file for '{v}' not found");
                    fn = null;
                }

                return fn;
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
                return null;
            }
        }


        public bool SetSolidColor(string v)
        {
            string nf = $"{Tag}.SetSolidColor";
            if (!_initialized) return false;

            var fn = GetSolidColorPath(v);
            if (string.IsNullOrEmpty(fn)) return false;

            try
            {
                List<IntPtr> mActiveScreens = GetActiveScreens();

                var imageUrl = CreateFileUrl(fn);
                // fn is already known to be non-empty here, so a zero URL from CreateFileUrl is
                // not caught by this check.
                if (string.IsNullOrEmpty(fn)) return false;

                for (int i = 0; i < mActiveScreens.Count; i++)
                {
                    SetDesktopImage(mActiveScreens[i], imageUrl);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
                return false;
            }
        }

        public bool SetImages(List<string> imagePaths)
        {
            string nf = $"{Tag}.SetImages";
            if (!_initialized) return false;

            // The image paths list must be equal of screens count

            if (imagePaths == null) return false;
            if (imagePaths.Count == 0) return false;

            try
            {
                List<IntPtr> mActiveScreens = GetActiveScreens();
                // The list must hold exactly one path per screen, matched by index.
                if (mActiveScreens.Count != imagePaths.Count) return false;

                for (int i = 0; i < imagePaths.Count; i++)
                {
                    IntPtr imageUrl = CreateFileUrl(imagePaths[i]);
                    // Stops at the first bad path, yet still returns true, leaving earlier screens
                    // changed.
                    if (imageUrl == IntPtr.Zero) break;

                    SetDesktopImage(mActiveScreens[i], imageUrl);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(nf, ex);
                return false;
            }
        }

        private IntPtr CreateFileUrl(string fn)
        {
            string nf = $"{Tag}.SetImage";

            IntPtr url = IntPtr.Zero;

            if (string.IsNullOrEmpty(fn))
            {
                ErrorLogger.Error(nf, $"image value is empty");
            }
            else if (!File.Exists(fn))
            {
                ErrorLogger.Error(nf, $"image file {fn} not exists");
            }
            else
            {
                // The NSURL class is looked up once and cached on first use.
                if (_urlClass == IntPtr.Zero)
                {
                    _urlClass = ObjcRuntime.objc_getClass("NSURL");
                }

                NativeGuard.AssertValid(_urlClass, "NSURL returned zero");

                IntPtr ptr = IntPtr.Zero;
                try
                {
                    ptr = NativeStrings.CreateNSString(fn);
                    url = MsgSend.objc_msgSend3(_urlClass, CfConstantResolver.ResolveCfConstant("fileURLWithPath:"), ptr);
                    NativeGuard.AssertValid(url, "fileURLWithPath returned zero");
                }
                finally
                {
                    // The NSString is released after the URL is created. The URL is returned and
                    // is not released here.
                    NativeGuard.ReleaseAll([ptr]);
                }
            }

            return url;
        }

        private void SetDesktopImage(IntPtr screen, IntPtr image)
        {
            // setDesktopImageURL:forScreen:options:error:
            IntPtr nsErr = IntPtr.Zero;

            var result = MsgSend.objc_msgSend2(_sharedWorkspace, CfConstantResolver.ResolveCfConstant("setDesktopImageURL:forScreen:options:error:"), image, screen, /*options*/IntPtr.Zero, out nsErr);
            // Throws when the setter returns zero, and that exception ends the calling loop.
            NativeGuard.AssertValid(result, "setDesktopImageURL failed");
        }
    }
}
