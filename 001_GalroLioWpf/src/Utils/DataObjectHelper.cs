/*
 * Wraps Windows shell COM calls used for drag and drop. GetFileDataObject parses a file path into
 * a shell item, then binds that item to a COM IDataObject. When either step fails, it logs the
 * HRESULT and returns null. AddPreviewImage attaches a bitmap as the drag image to a COM data
 * object through IDragSourceHelper, and does nothing if either argument is null. Both methods work
 * with the same ComTypes IDataObject type, so the result of GetFileDataObject can be passed to
 * AddPreviewImage.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using GalroLio.WinApi;
using GalroLio.Common;
using DragDrop = System.Windows.DragDrop;
using DataObject = System.Windows.DataObject;

namespace GalroLio.Wpf.Utils
{
    [Obfuscation]
    public class DataObjectHelper
    {
        private const string ClsName = "DataObjectHelper";
        /// <summary>
        /// Handler ID passed to BindToHandler so that the shell item produces a data object rather
        /// than some other kind of handler.
        /// </summary>
        private static readonly Guid BHID_DataObject = new Guid("b8c0bd9f-ed24-455c-83e6-d5390c4fe8c4");

        #region Helper COM objects and interfaces
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("DE5BF786-477A-11D2-839D-00C04FD918D0")]
        private interface IDragSourceHelper
        {
            /// <summary>
            /// PreserveSig keeps the HRESULT as the int return value instead of turning failures
            /// into exceptions.
            /// </summary>
            [PreserveSig]
            int InitializeFromBitmap(
                [In] ref SHDRAGIMAGE dragImage,
                [In] IDataObject dataObject
                );

            [PreserveSig]
            int InitializeFromWindow(
                [In] IntPtr hWnd,
                [In] ref WinApiCommon.PointApi point,
                [In] IDataObject dataObject
                );
        }

        /// <summary>
        /// Field order must match the native layout, since the struct is passed by reference to
        /// InitializeFromBitmap.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHDRAGIMAGE
        {
            public WinApiCommon.SizeApi DragImageSize;
            public WinApiCommon.PointApi Offset;
            public IntPtr DragImage;
            public int ColorKey;
        }

        // result of SHCreateItemFromParsingName, used to obtain IDataObject
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe")]
        private interface IShellItem
        {
            [PreserveSig]
            int BindToHandler(IBindCtx bindContext,
                [MarshalAs(UnmanagedType.LPStruct)] Guid bhId,
                [MarshalAs(UnmanagedType.LPStruct)] Guid destinationObjectClsId,
                [MarshalAs(UnmanagedType.IUnknown)] out object destinationObject);
        }
        #endregion

        [DllImport("shell32", CharSet = CharSet.Unicode)]
        static extern int SHCreateItemFromParsingName(
            [In] string path,
            [In] IBindCtx pbc,
            [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid,
            [Out] out IShellItem ppv);

        public static void AddPreviewImage(IDataObject dataObject /*COM style*/, Bitmap bitmap)
        {
            if (dataObject == null)
                return;

            if (bitmap == null)
                return;

            // Only the size and the bitmap handle are set, so Offset and ColorKey keep their zero
            // defaults. For example, a 64x32 bitmap gives DragImageSize X=64, Y=32.
            SHDRAGIMAGE di = new SHDRAGIMAGE
                                 {
                                     DragImageSize = {X = bitmap.Width, Y = bitmap.Height},
                                     DragImage = bitmap.GetHbitmap()
                                 };

            var dragSourceHelper = (IDragSourceHelper)new DragDropHelper();
            dragSourceHelper.InitializeFromBitmap(ref di, dataObject);
        }

        public static IDataObject GetFileDataObject(string file)
        {
            if (file == null)
                return null;

            IShellItem item;
            // A null bind context is passed. Any nonzero HRESULT counts as failure, including
            // success codes other than zero such as S_FALSE.
            int hr = SHCreateItemFromParsingName(file, null, typeof(IShellItem).GUID, out item);
            if (hr != 0)
            {
                Logger.Error($"{ClsName}.GetFileDataObject: SHCreateItemFromParsingName returned {hr}");
                return null;
            }

            object dataObject;
            hr = item.BindToHandler(null, BHID_DataObject, typeof(IDataObject).GUID, out dataObject);
            if (hr != 0)
            {
                Logger.Error($"{ClsName}.GetFileDataObject: BindToHandler returned {hr}");
                return null;
            }

            // The as cast gives null if the bound object does not expose the ComTypes IDataObject
            // interface.
            return dataObject as IDataObject;
        }
    }
}
