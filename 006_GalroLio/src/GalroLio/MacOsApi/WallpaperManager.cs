using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// A lazily created singleton that reads and sets the desktop image for every screen. Every
    /// public method returns an empty list or false when initialization failed.
    /// </summary>
    public class WallpaperManager : ObjCBase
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
                _workspaceClass = AppKit.ObjectiveCRt.objc_getClass("NSWorkspace");
                ObjHelper.CheckReference(_workspaceClass, "NSWorkspace returned zero");

                _sharedWorkspace = ObjectiveCRt.objc_msgSend_retIntPtr(_workspaceClass, GetSelector("sharedWorkspace"));
                ObjHelper.CheckReference(_sharedWorkspace, "sharedWorkspace returned zero");

                _screenClass = AppKit.ObjectiveCRt.objc_getClass("NSScreen");
                ObjHelper.CheckReference(_screenClass, "NSScreen returned zero");

                _initialized = true;
            }
            catch (Exception ex)
            {
                ExHelper.HandleError($"{Tag}.Ctor", ex);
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
                    var nsImageUrlPtr = ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr(_sharedWorkspace, GetSelector("desktopImageURLForScreen:"), ptr);
                    ObjHelper.CheckReference(nsImageUrlPtr, "desktopImageURLForScreen returned zero");

                    var imageUrl = ObjectiveCRt.objc_msgSend_retIntPtr(nsImageUrlPtr, GetSelector("path"));
                    ObjHelper.CheckReference(imageUrl, "path returned zero");

                    images.Add(CFStringHelper.GetStringFromCfString(imageUrl));
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(nf, ex);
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
            var nsScreensPtr = ObjectiveCRt.objc_msgSend_retIntPtr(_screenClass, GetSelector("screens"));
            ObjHelper.CheckReference(nsScreensPtr, "screens returned zero");

            List<IntPtr> mActiveScreens = new();
            var count = CFArray.CFArrayGetCount(nsScreensPtr);
            for (int i = 0; i < count; i++)
            {
                var screen = CFArray.CFArrayGetValueAtIndex(nsScreensPtr, i);
                // This checks the array pointer, not the screen, so a zero screen entry is still
                // added.
                ObjHelper.CheckReference(nsScreensPtr, $"CFArrayGetValueAtIndex({i}) returned zero");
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
        public bool SolidColorExists(string colorName)
        {
            return !string.IsNullOrEmpty(GetSolidColorPath(colorName));
        }

        private string GetSolidColorPath(string colorName)
        {
            string nf = $"{Tag}.GetSolidColor";
            try
            {
                // check that directory exists
                string solidColorsDir = "/System/Library/Desktop Pictures/Solid Colors";
                ObjHelper.CheckCondition(Directory.Exists(solidColorsDir), "Solid colors directory not found");

                // The name becomes "<colorName>.png". Example: "Black" maps to Solid Colors/Black.png.
                string fn = Path.Combine(solidColorsDir, colorName + ".png");
                if (!File.Exists(fn))
                {
                    ExHelper.HandleWarning(nf, $"color file for '{colorName}' not found");
                    fn = null;
                }

                return fn;
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(nf, ex);
                return null;
            }
        }


        public bool SetSolidColor(string colorName)
        {
            string nf = $"{Tag}.SetSolidColor";
            if (!_initialized) return false;

            var fn = GetSolidColorPath(colorName);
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
                ExHelper.HandleError(nf, ex);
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
                ExHelper.HandleError(nf, ex);
                return false;
            }
        }

        private IntPtr CreateFileUrl(string fn)
        {
            string nf = $"{Tag}.SetImage";

            IntPtr url = IntPtr.Zero;

            if (string.IsNullOrEmpty(fn))
            {
                ExHelper.HandleError(nf, $"image value is empty");
            }
            else if (!File.Exists(fn))
            {
                ExHelper.HandleError(nf, $"image file {fn} not exists");
            }
            else
            {
                // The NSURL class is looked up once and cached on first use.
                if (_urlClass == IntPtr.Zero)
                {
                    _urlClass = AppKit.ObjectiveCRt.objc_getClass("NSURL");
                }

                ObjHelper.CheckReference(_urlClass, "NSURL returned zero");

                IntPtr ptr = IntPtr.Zero;
                try
                {
                    ptr = CFStringHelper.CreateCfStringUnicode(fn);
                    url = ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr(_urlClass, GetSelector("fileURLWithPath:"), ptr);
                    ObjHelper.CheckReference(url, "fileURLWithPath returned zero");
                }
                finally
                {
                    // The NSString is released after the URL is created. The URL is returned and
                    // is not released here.
                    ObjHelper.Release([ptr]);
                }
            }

            return url;
        }

        private void SetDesktopImage(IntPtr screen, IntPtr image)
        {
            // setDesktopImageURL:forScreen:options:error:
            IntPtr nsErr = IntPtr.Zero;

            var result = ObjectiveCRt.objc_msgSend_retBool_IntPtr_IntPtr_IntPtr_outIntPtr(_sharedWorkspace, GetSelector("setDesktopImageURL:forScreen:options:error:"), image, screen, /*options*/IntPtr.Zero, out nsErr);
            // Throws when the setter returns zero, and that exception ends the calling loop.
            ObjHelper.CheckCondition(result, "setDesktopImageURL failed");
        }
    }
}
