/*
 * Turns a set of display change flags into a readable, comma-separated list of names.
 */
using System;
using System.Linq;

namespace GalroLio.MacOsApi.CoreGraphics;

public class CGDisplayChangeSummaryFlagsHelper
{
    public static string GetAsString(CGDisplayChangeSummaryFlags flags)
    {
        string result = string.Empty;

        foreach(var flag in Enum.GetValues(typeof(CGDisplayChangeSummaryFlags)).Cast<CGDisplayChangeSummaryFlags>().ToList())
        {
            // Each defined member whose bits overlap flags is named, in the order Enum.GetValues
            // returns; if none overlap, the result stays empty.
            if ((flags & flag) != 0)
            {
                if (result.Length > 0)
                    result += ", ";
                result += flag.ToString();
            }
        }

        return result;
    }
}
