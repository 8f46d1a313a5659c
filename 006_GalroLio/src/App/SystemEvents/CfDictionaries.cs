/*
 * Builds a Core Foundation dictionary from parallel key and value arrays by pinning both arrays
 * and passing their addresses and the key count to a native create call.
 */
using System;
using CoreFoundation;
using App.Interop;

namespace App.SystemEvents
{
    public class CfDictionaries
    {
        public static IntPtr CreateDictionary(
            IntPtr[] keys,
            IntPtr[] values
        ) {
            unsafe {
                // Both arrays stay pinned only for the call, and only keys.Length is passed, so
                // values must hold at least that many entries.
                fixed (IntPtr* keysUnsafePtr = keys) {
                    fixed (IntPtr* valuesUnsafePtr = values) {
                        return CoreFoundationDictionaryNative.A(
                            CfObject.DefaultAllocator,
                            (IntPtr)keysUnsafePtr,
                            (IntPtr)valuesUnsafePtr,
                            keys.Length,
                            NativeHelpers.B(),
                            NativeHelpers.b()
                        );
                    }
                }
            }
        }
    }
}
