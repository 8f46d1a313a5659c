/*
 * Declares bindings into the native libConnectHelperObjC library for cursor encoding, a status
 * item with a menu callback, and the CoreFoundation values used by CFDictionaryHelper and
 * Displays.
 */
using System;
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi
{
    public class ConnectHelperObjC
    {
        /// <summary>
        /// The native code calls this delegate with a menu identifier. The delegate passed to
        /// CreateConnectStatusItem must stay referenced on the managed side for as long as the item
        /// exists, or the garbage collector may reclaim it.
        /// </summary>
        public delegate void StatusItemMenuCallBack(int menuId);
        

        /// <summary>
        /// size and the hotspot coordinates are passed by reference, so the native side can both
        /// read and update them.
        /// </summary>
        [DllImport( "libConnectHelperObjC", SetLastError = true )]
        public static extern byte EncodeCursor(byte[] png, ref int size, ref byte hotspotX, ref byte hotspotY);

        [DllImport( "libConnectHelperObjC", SetLastError = true )]
        public static extern void ReleaseCursorEncoder();

        [DllImport( "libConnectHelperObjC", SetLastError = true )]
        public static extern void CreateConnectStatusItem(string userInfo, StatusItemMenuCallBack menuCallBack);

        [DllImport( "libConnectHelperObjC", SetLastError = true )]
        public static extern void RemoveConnectStatusItem();

        [DllImport( "libConnectHelperObjC", SetLastError = true )]
        public static extern IntPtr GetCFBooleanRef(bool value);

        [DllImport( "libConnectHelperObjC", SetLastError = true )]
        public static extern IntPtr GetCFDictionaryKeyCallBacks();

        [DllImport( "libConnectHelperObjC", SetLastError = true )]
        public static extern IntPtr GetCFDictionaryValueCallBacks();
    }
}
