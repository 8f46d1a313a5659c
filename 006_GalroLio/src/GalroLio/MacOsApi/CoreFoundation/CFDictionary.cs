/*
 * P/Invoke bindings into CoreFoundation for building a dictionary from native key and value
 * arrays, testing whether it holds a key, and reading a value, with every reference passed as a
 * raw native-sized integer.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreFoundation;

public class CFDictionary
{
    /// <summary>
    /// Keys and values each point to native arrays of numValues entries, typed long to match the
    /// 64-bit CFIndex.
    /// </summary>
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryCreate")]
    public static extern nint CFDictionaryCreate(nint allocator, nint keys, nint values, long numValues, nint keyCallbacks, nint valueCallbacks);

    // PROTOTYPE: Boolean CFDictionaryContainsKey ( CFDictionaryRef theDict, const void *key);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryContainsKey")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool CFDictionaryContainsKey(nint dictRef, nint key);

    // PROTOTYPE: const void* CFDictionaryGetValue( CFDictionaryRef theDict, const void *key);
    [DllImport("/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation", EntryPoint = "CFDictionaryGetValue")]
    public static extern nint CFDictionaryGetValue(nint dictRef, nint key);
}
