using System;
using System.Text;
using CoreFoundation;
using App.Interop;

namespace App.SystemEvents {
    public class NativeStrings {
        /// <summary>
        /// Returns null for an empty string, when the size cannot be computed, or when the
        /// conversion fails.
        /// </summary>
        public static string ReadCfString(IntPtr cfString) {
            string result = null;
            var length = CfStringNative.GetLength(cfString);

            if (length > 0L) {
                var maxSize = CfStringNative.GetMaximumSizeForEncoding(length, EventMask.Mask134217984);

                if (maxSize > 0L && maxSize != -1L) {
                    // The buffer is sized for the worst case, so trailing NULs are trimmed after
                    // decoding.
                    var buffer = new byte[maxSize + 1];

                    if (CfStringNative.GetCString(cfString, buffer, (long)maxSize + 1, EventMask.Mask134217984)) {
                        result = Encoding.UTF8.GetString(buffer).TrimEnd('\0');
                    }
                }
            }

            return result;
        }

        public static IntPtr CreateCfString(string s) {
            return CfStringNative.CreateWithCString(CfObject.DefaultAllocator, s, EventMask.Mask1536);
        }

        /// <summary>
        /// The bytes are UTF-16 little-endian, so the length passed is in bytes, twice the char
        /// count.
        /// </summary>
        public static IntPtr CreateCfStringUnicode(string s) {
            var bytes = Encoding.Unicode.GetBytes(s);

            using (NativeBuffer bb = new NativeBuffer(bytes)) {
                return CfStringNative.CreateWithBytes(CfObject.DefaultAllocator, bb.pk, bytes.Length, EventMask.Mask256, false);
            }
        }
    }
}
