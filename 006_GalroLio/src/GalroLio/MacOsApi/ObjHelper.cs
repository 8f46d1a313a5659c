/*
 * Releases CoreFoundation objects while skipping zero pointers, and provides checks that throw
 * MacOsApiException when a pointer is zero or a condition is false.
 */
using System;
using System.Collections.Generic;
using GalroLio.MacOsApi.CoreFoundation;

namespace GalroLio.MacOsApi
{
    public class ObjHelper
    {
        public static void Release(IEnumerable<IntPtr> ptrList)
        {
            foreach (var ptr in ptrList)
            {
                Release(ptr);
            }
        }

        public static void Release(params IntPtr[] ptrList)
        {
            // The cast selects the IEnumerable overload, so this call does not resolve back to the
            // params method itself.
            Release((IEnumerable<IntPtr>)ptrList);
        }

        public static void Release(IntPtr ptr)
        {
            // Zero is skipped because CFRelease must not be given NULL; this lets callers release
            // optional pointers without checking them first.
            if (ptr != IntPtr.Zero)
            {
                CFObject.CFRelease(ptr);
            }
        }

        public static void CheckReference(IntPtr ptr, string message)
        {
            CheckCondition(ptr != IntPtr.Zero, message);
        }

        public static void CheckCondition(bool condition, string message)
        {
            if (!condition)
            {
                throw new MacOsApiException(message);
            }
        }
    }
}
