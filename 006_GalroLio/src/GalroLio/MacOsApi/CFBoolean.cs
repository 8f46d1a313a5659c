/*
 * Declares a P/Invoke binding that reads a CoreFoundation CFBoolean reference as a managed bool.
 */
using System;
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi
{
    public class CFBoolean
    {
        [DllImport( Constants.CoreFoundationLibrary, EntryPoint = "CFBooleanGetValue" )]
        public static extern bool CFBooleanGetValue(IntPtr cfBoolean);
    }
}
