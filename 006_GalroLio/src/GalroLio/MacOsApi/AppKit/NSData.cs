/*
 * Helpers that read Objective-C NSData objects through objc_msgSend: one compares two objects by
 * content, the other copies an object's bytes into a managed array.
 */
using System.Runtime.InteropServices;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi.AppKit;

public class NSData : ObjCBase
{
    public static bool AreEqual(nint nsData1, nint nsData2)
    {
        if (nsData1 == nint.Zero)
            return false;

        if (nsData2 == nint.Zero)
            return false;

        return CoreFoundation.ObjectiveCRt.objc_msgSend_retBool_IntPtr(nsData1, GetSelector("isEqualToData:"), nsData2);
    }

    /// <summary>
    /// Returns null, not an empty array, when the length is zero or the byte pointer is zero;
    /// otherwise it copies len bytes, so the array outlives the NSData.
    /// </summary>
    public static byte[] ToByteArray(nint dataRef)
    {
        var len = CoreFoundation.ObjectiveCRt.objc_msgSend_retLong(dataRef, GetSelector("length"));
        if (len == 0)
            return null;

        ObjHelper.CheckCondition(len <= int.MaxValue, "too big data length");

        var bytes = CoreFoundation.ObjectiveCRt.objc_msgSend_retIntPtr(dataRef, GetSelector("bytes"));
        if (bytes == nint.Zero)
        {
            Logger.Notice("ToMemoryStream: zero bytes ref");
            return null;
        }

        byte[] imageBytes = new byte[len];
        Marshal.Copy(bytes, imageBytes, 0, (int)len);

        return imageBytes;
    }
}
