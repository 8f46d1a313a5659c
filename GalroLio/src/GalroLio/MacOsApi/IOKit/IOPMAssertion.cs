using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.IOKit
{
    public class IOPMAssertion
    {
        public enum IOPMAssertionLevel : uint
        {
            On = 255
        }

        /// <summary>
        /// type and name are CFStrings; the 32-bit assertion id is written to idOut.
        /// </summary>
        [DllImport(Constants.IOKitLibrary, EntryPoint = "IOPMAssertionCreateWithName")]
        public static extern int IOPMAssertionCreateWithName(nint type, IOPMAssertionLevel level, nint name, nint idOut);

        [DllImport(Constants.IOKitLibrary, EntryPoint = "IOPMAssertionRelease")]
        public static extern int IOPMAssertionRelease(int assertionId);
    }
}
