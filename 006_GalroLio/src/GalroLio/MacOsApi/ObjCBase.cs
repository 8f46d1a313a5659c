/*
 * Turns a selector name into an Objective-C runtime selector pointer.
 */
using System;
using GalroLio.MacOsApi.AppKit;

namespace GalroLio.MacOsApi
{
    public class ObjCBase
    {
        public static IntPtr GetSelector(string name)
        {
            var cfstrName = CFStringHelper.CreateCfStringAscii(name);

            var ptr = ObjectiveCRt.NSSelectorFromString(cfstrName);

            // The temporary CFString can be released at once because the runtime registers
            // selectors, and they stay valid on their own.
            ObjHelper.Release(cfstrName);

            return ptr;
        }
    }
}
