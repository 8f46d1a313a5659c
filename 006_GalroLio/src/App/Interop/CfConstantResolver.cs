using App.SystemEvents;
using CoreFoundation;

namespace App.Interop;

/// <summary>
/// Implements some CoreFoundation utility functions
/// </summary>
public class CfConstantResolver
{

    /// <summary>
    /// Resolves the native value for a name
    /// </summary>
    /// <param name="name">Name to resolve</param>
    /// <returns>Native value</returns>
    public static nint ResolveCfConstant(string name)
    {
        // The temporary native string is released right after the lookup; only the looked-up value
        // is returned.
        nint intPtr = NativeStrings.A(name);
        nint result = ObjcRuntime.NSSelectorFromString(intPtr);
        NativeGuard.ReleaseIfValid(intPtr);
        return result;
    }
}
