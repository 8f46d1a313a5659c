using System;
using System.Linq;

namespace App.Interop
{
    /// <summary>
    /// Turns a set of display change flags into a readable, comma separated list of the enum member
    /// names that are set.
    /// </summary>
    public class FlagsFormatter {
        public static string FlagsToString(DisplayChangeFlags settings) {
            string settingsMasks = String.Empty;
            foreach (var mask in Enum.GetValues(typeof(DisplayChangeFlags)).Cast<DisplayChangeFlags>().ToList()) {
                // A zero-valued member never matches, and a composite member is listed whenever it
                // shares any bit with the input.
                if (((settings) & mask) != 0) {
                    if (settingsMasks.Length > 0) {
                        settingsMasks += ", ";
                    }

                    settingsMasks += mask.ToString();
                }
            }

            // Returns an empty string when no flag bit is set.
            return settingsMasks;
        }
    }
}
