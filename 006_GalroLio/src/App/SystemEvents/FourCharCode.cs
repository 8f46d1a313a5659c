/*
 * Converts between four-character ASCII codes and the 32-bit integers that pack them, with the
 * first character in the high byte. Example: bytes 0x61 0x62 0x63 0x64 pack to 0x61626364.
 */
using App.Interop;

namespace App.SystemEvents
{
    public class FourCharCode
    {
        public static int ParseFourCharCode(string s) {
            // Null, empty, or any length other than four returns 0; non-ASCII characters become
            // '?' through the ASCII encoder.
            if (string.IsNullOrEmpty(s)) {
                return 0;
            }

            if (s.Length != 4) {
                return 0;
            }

            var bytes = System.Text.Encoding.ASCII.GetBytes(s);

            return (bytes[0] << 24) |
                   (bytes[1] << 16) |
                   (bytes[2] <<  8) |
                   (bytes[3]);
        }

        /// <summary>
        /// Inverse of ParseFourCharCode; any byte above 0x7F decodes as '?'.
        /// </summary>
        public static string FormatFourCharCode(int v) {
            var bytes = new byte[4];
            bytes[0] = (byte)((v >> 24) & 0xFF);
            bytes[1] = (byte)((v >> 16) & 0xFF);
            bytes[2] = (byte)((v >>  8) & 0xFF);
            bytes[3] = (byte)((v      ) & 0xFF);
            return System.Text.Encoding.ASCII.GetString(bytes);
        }
    }
}
