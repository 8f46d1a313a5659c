using System;
using App.Interop;
using App.SystemEvents;

namespace CoreFoundation
{
    public class NsDataConverter : CfConstantResolver
    {
        /// <summary>
        /// Returns false if either pointer is zero, without sending a message.
        /// </summary>
        public static bool AreEqualData(IntPtr data, IntPtr other)
        {
            if (data == IntPtr.Zero) { return false; }
            if (other == IntPtr.Zero) { return false; }

            bool result = MsgSend.objc_msgSend2(data, CfConstantResolver.ResolveCfConstant("isEqualToData:"), other);
            return result;
        }

        /// <summary>
        /// Returns null for empty data as well as for a zero bytes pointer, so callers cannot tell
        /// the two apart.
        /// </summary>
        public static byte[] ToByteArray(IntPtr data)
        {
            long length = MsgSend.objc_msgSend5(data, CfConstantResolver.ResolveCfConstant("length"));
            if (length == 0) { return null; }
            // Marshal.Copy and the array index take an Int32, so longer data is rejected here.
            NativeGuard.Require(length <= Int32.MaxValue, "too big data length");
            IntPtr aPtr = MsgSend.objc_msgSend4(data, CfConstantResolver.ResolveCfConstant("bytes"));
            if (aPtr == IntPtr.Zero)
            {
                Logger.B("ToMemoryStream: zero bytes ref");
                return null;
            }

            // The bytes are copied into managed memory, so the result does not depend on the
            // NSData staying alive.
            byte[] bytes = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(aPtr, bytes, 0, (Int32)length);

            // note - the NSData does not need to be freed

            return bytes;
        }
    }
}
