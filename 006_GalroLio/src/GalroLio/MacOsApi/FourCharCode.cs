/*
 * Converts between four-character ASCII codes and 32-bit integers, with the first character packed
 * into the most significant byte. Null, empty or non-four-character input yields 0, and
 * StringFromInt reverses the packing.
 */
using System.Text;

namespace GalroLio.MacOsApi;

public class FourCharCode
{
    public static int IntFromString(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return 0;
        }

        if (s.Length != 4)
        {
            return 0;
        }

        var data = Encoding.ASCII.GetBytes(s);
        return (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
    }

    public static string StringFromInt(int i)
    {
        var data = new byte[]
        {
            (byte)((i >> 24) & 0xff), (byte)((i >> 16) & 0xff), (byte)((i >> 8) & 0xff), (byte)(i & 0xff)
        };

        return Encoding.ASCII.GetString(data);
    }
}
