/*
 * Creates a Core Foundation array from a managed pointer array by pinning it for the create call,
 * passing IntPtr.Zero as the final argument.
 */
using System;
using CoreFoundation;
using App.Interop;

namespace App.SystemEvents
{
    public class NativeArrays
    {
        public static IntPtr CreateArray(IntPtr[] values) {
            unsafe {
                fixed (IntPtr* valuesUnsafePtr = values)
                {
                    return CfArrayNative.Create(CfObject.DefaultAllocator, (IntPtr)valuesUnsafePtr, values.Length, IntPtr.Zero);
                }
            }
        }
    }
}
