/*
 * Builds a CFDictionary from parallel arrays of key and value pointers. Both arrays stay pinned
 * for the CFDictionaryCreate call, and the callback tables come from the native ObjC helper
 * library.
 */
using System;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    public class CFDictionaryHelper
    {
        public static unsafe IntPtr Create(IntPtr[] keys, IntPtr[] values)
        {
            fixed (IntPtr* keysRef = keys)
            {
                fixed (IntPtr* valuesRef = values)
                {
                    // The entry count is taken from keys.Length, so values must hold at least as
                    // many entries as keys.
                    return CFDictionary.CFDictionaryCreate(
                        CFObject.CFAllocatorDefault,
                        (IntPtr)keysRef,
                        (IntPtr)valuesRef,
                        keys.Length,
                        ConnectHelperObjC.GetCFDictionaryKeyCallBacks(),
                        ConnectHelperObjC.GetCFDictionaryValueCallBacks());
                }
            }
        }
    }
}
