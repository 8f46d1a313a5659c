/*
 * Builds a CFArray from an array of managed pointers: it pins the array and passes its address and
 * length to CFArrayCreate, with no callbacks.
 */
using System;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    public class CFArrayHelper
    {
        public static unsafe IntPtr Create(IntPtr[] items)
        {
            fixed (IntPtr* values = items)
            {
                return CFArray.CFArrayCreate(CFObject.CFAllocatorDefault, (IntPtr)values, items.Length, IntPtr.Zero);
            }
        }

    }
}
