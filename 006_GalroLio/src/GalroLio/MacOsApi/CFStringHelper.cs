/*
 * Converts between .NET strings and Core Foundation CFString references. One method reads a
 * CFString into a managed string through a UTF-8 byte buffer. Two methods create new CFStrings
 * from managed text, one as ASCII and one from UTF-16 bytes. Under the Core Foundation create
 * rule, the caller owns the references returned by the two create methods and must release them.
 */
using System;
using System.Text;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    public class CFStringHelper
    {
        /// <summary>
        /// Creates a .NET string from the passed CFString.
        /// </summary>
        /// <param name="cfString">the CFString to read from</param>
        /// <returns>
        /// The <see cref="System.String" />.
        /// </returns>
        public static string GetStringFromCfString(IntPtr cfString)
        {
            // Stays null when the CFString is empty, when no buffer size can be computed, or when
            // the conversion fails, so an empty CFString yields null rather than an empty string.
            string result = null;
            var length = CFString.CFStringGetLength( cfString );
            if (length > 0)
            {
                var bufflen = CFString.CFStringGetMaximumSizeForEncoding( length, CFStringEncoding.UTF8 );

                // A size of -1 is treated like zero, and the conversion is skipped.
                if ((bufflen > 0L) && (bufflen != -1L))
                {
                    // The extra byte holds the terminating zero that CFStringGetCString writes.
                    // The buffer is sized for the worst case and is usually longer than the text,
                    // so trailing zero bytes are trimmed after decoding.
                    var bBuffer = new byte[bufflen + 1];
                    var ok = CFString.CFStringGetCString( cfString, bBuffer, bufflen + 1, CFStringEncoding.UTF8 );
                    if (ok)
                    {
                        result = Encoding.UTF8.GetString( bBuffer ).TrimEnd( '\0' );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates the CF string ASCII.
        /// </summary>
        /// <param name="source">The source.</param>
        public static IntPtr CreateCfStringAscii(string source)
        {
            var cfStringRef = CFString.CFStringCreateWithCString(CFObject.CFAllocatorDefault, source, CFStringEncoding.ASCII);
            return cfStringRef;
        }

        /// <summary>
        /// Creates the CF string unicode.
        /// </summary>
        /// <param name="source">The source.</param>
        public static IntPtr CreateCfStringUnicode(string source)
        {
            var bytes = Encoding.Unicode.GetBytes( source );
            // The byte array is pinned so its address stays fixed while the native call reads it.
            // Encoding.Unicode produces little-endian UTF-16 without a byte order mark.
            using (var pinnedBytes = new PinnedPointer( bytes ))
            {
                var cfStringRef = CFString.CFStringCreateWithBytes(
                    CFObject.CFAllocatorDefault,
                    pinnedBytes.Ptr,
                    bytes.Length,
                    CFStringEncoding.Unicode,
                    false);

                return cfStringRef;
            }
        }
    }
}
