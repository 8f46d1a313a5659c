using System;
using System.Collections.Generic;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Sends Objective-C messages to the NSCursor and NSBitmapImageRep classes to look up a cursor,
    /// read its hot spot and image as TIFF data, compare cursors by those values, and convert TIFF
    /// data to PNG bytes. Both class handles are fetched on first use and kept in static fields.
    /// </summary>
    public class NSCursorHelper : ObjCBase
    {
        /// <summary>
        /// Each constant is a selector name that GetCursorRef sends to the NSCursor class, so its
        /// spelling and case must match the method name exactly.
        /// </summary>
        public const string Arrow = "arrowCursor";
        public const string IBeam = "IBeamCursor";
        public const string Crosshair = "crosshairCursor";
        public const string ClosedHand = "closedHandCursor";
        public const string OpenHand = "openHandCursor";
        public const string PointingHand = "pointingHandCursor";
        public const string ResizeLeft = "resizeLeftCursor";
        public const string ResizeRight = "resizeRightCursor";
        public const string ResizeLeftRight = "resizeLeftRightCursor";
        public const string ResizeUp = "resizeUpCursor";
        public const string ResizeDown = "resizeDownCursor";
        public const string ResizeUpDown = "resizeUpDownCursor";
        public const string DisappearingItem = "disappearingItemCursor";
        public const string IBeamVertical = "IBeamCursorForVerticalLayout";
        public const string OperationNotAllowed = "operationNotAllowedCursor";
        public const string DragLink = "dragLinkCursor";
        public const string DragCopy = "dragCopyCursor";
        public const string ContextualMenu = "contextualMenuCursor";

        /// <summary>
        /// Holds every selector constant above so callers can iterate over all named cursors. It is
        /// a public mutable static list, so anything added or removed changes what every caller
        /// sees.
        /// </summary>
        public static List<string> AllCursorNames = new List<string>
        {
            Arrow,
            IBeam,
            Crosshair,
            ClosedHand,
            OpenHand,
            PointingHand,
            ResizeLeft,
            ResizeRight,
            ResizeLeftRight,
            ResizeUp,
            ResizeDown,
            ResizeUpDown,
            DisappearingItem,
            IBeamVertical,
            OperationNotAllowed,
            DragLink,
            DragCopy,
            ContextualMenu
        };

        /// <summary>
        /// Cast to uint because representationUsingType:properties: is sent through the UInt32
        /// overload of objc_msgSend.
        /// </summary>
        private const uint PngFileType = (uint)AppKit.NSBitmapImageFileType.PNG;

        /// <summary>
        /// Zero means the class has not been looked up yet, and InitNsCursor sets it.
        /// </summary>
        private static IntPtr _nsCursor = IntPtr.Zero;
        private static IntPtr _nsBitmapImageRep = IntPtr.Zero;

        public static IntPtr GetCurrentCursorRef()
        {
            InitNsCursor();
            // The returned pointer is not checked, so it may be zero.
            return ObjectiveCRt.objc_msgSend_retIntPtr(_nsCursor, GetSelector("currentSystemCursor"));
        }

        public static IntPtr GetCursorRef(string name)
        {
            InitNsCursor();
            // The name is sent as a selector to the class with no check that it is one of the
            // constants above.
            return ObjectiveCRt.objc_msgSend_retIntPtr(_nsCursor, GetSelector(name));
        }

        private static void InitNsCursor()
        {
            // The lookup happens only once, and later calls reuse the cached handle.
            if (_nsCursor == IntPtr.Zero)
            {
                _nsCursor = AppKit.ObjectiveCRt.objc_getClass("NSCursor");
                ObjHelper.CheckReference(_nsCursor, "NSCursor returned zero");
            }
        }

        public static NSPoint GetHotSpot(IntPtr cursorRef)
        {
            // cursorRef must be a nonzero NSCursor instance, and nothing here checks it.
            return ObjectiveCRt.objc_msgSend_retNSPoint(cursorRef, GetSelector("hotSpot"));
        }

        public static bool HotSpotMatches(NSPoint hotSpot1, NSPoint hotSpot2)
        {
            // Uses exact equality on both coordinates with no tolerance, so (3, 4) and (3, 4.0001)
            // do not match.
            return hotSpot1.X.Equals(hotSpot2.X) && hotSpot1.Y.Equals(hotSpot2.Y);
        }

        public static IntPtr GetTiffRef(IntPtr cursorRef)
        {
            // Goes from cursor to NSImage to TIFF NSData. Only the image is checked for zero, and
            // the TIFF result is returned as is.
            var nsImageRef = ObjectiveCRt.objc_msgSend_retIntPtr(cursorRef, GetSelector("image"));
            ObjHelper.CheckReference(nsImageRef, "image returned zero");
            return ObjectiveCRt.objc_msgSend_retIntPtr(nsImageRef, GetSelector("TIFFRepresentation"));
        }

        public static bool TiffMatches(IntPtr tiffRef1, IntPtr tiffRef2)
        {
            return AppKit.NSData.AreEqual(tiffRef1, tiffRef2);
        }

        private static void InitNsBitmapImageRep()
        {
            // Uses the same cached lookup as InitNsCursor, for the class that ToPngByteArray uses.
            if (_nsBitmapImageRep == IntPtr.Zero)
            {
                _nsBitmapImageRep = AppKit.ObjectiveCRt.objc_getClass("NSBitmapImageRep");
                ObjHelper.CheckReference(_nsBitmapImageRep, "NSBitmapImageRep returned zero");
            }
        }

        public static byte[] ToPngByteArray(IntPtr tiffRef)
        {
            InitNsBitmapImageRep();

            // Needs the class handle that InitNsBitmapImageRep set just before this call.
            var nsImageRepRef = ObjectiveCRt.objc_msgSend_retIntPtr_IntPtr(
                _nsBitmapImageRep,
                GetSelector("imageRepWithData:"),
                tiffRef);
            ObjHelper.CheckReference(nsImageRepRef, "imageRepWithData: returned zero");

            // Encodes as PNG, and IntPtr.Zero passes no properties dictionary.
            var pngDataRef = ObjectiveCRt.objc_msgSend_retIntPtr_UInt32_IntPtr(
                nsImageRepRef,
                GetSelector("representationUsingType:properties:"),
                PngFileType,
                IntPtr.Zero);
            ObjHelper.CheckReference(pngDataRef, "representationUsingType:properties: returned zero");

            // Copies the PNG NSData into a managed byte array.
            return AppKit.NSData.ToByteArray(pngDataRef);
        }
    }
}
