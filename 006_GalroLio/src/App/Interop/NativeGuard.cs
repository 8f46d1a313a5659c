using App.SystemEvents;
using CoreFoundation;

namespace App.Interop;

/// <summary>
/// Helpers to check and release native objects
/// </summary>
public class NativeGuard
{
    /// <summary>
    /// Release 'disposable' native objects
    /// </summary>
    /// <param name="disposables"></param>
    public static void ReleaseAll(IEnumerable<nint> disposables)
    {
        // Zero handles in the list are skipped.
        foreach (nint item in disposables)
        {
            ReleaseIfValid(item);
        }
    }

    /// <summary>
    /// Release 'disposable' native object
    /// </summary>
    /// <param name="disposable"></param>
    public static void ReleaseIfValid(nint disposable)
    {
        // A zero handle is skipped, so callers may pass handles whose creation failed.
        if (disposable != IntPtr.Zero)
        {
            CfObject.Release(disposable);
        }
    }

    /// <summary>
    /// Check a native handle is not null
    /// </summary>
    /// <param name="handle"></param>
    /// <param name="message"></param>
    public static void AssertValid(nint handle, string message)
    {
        Require(handle != IntPtr.Zero, message);
    }

    /// <summary>
    /// Check a bool test for true
    /// </summary>
    /// <param name="test"></param>
    /// <param name="message"></param>
    public static void Require(bool test, string message)
    {
        // Throws rather than returning a flag, so callers put checks in a try and log the failure.
        if (!test)
        {
            throw new at(message);
        }
    }
}
