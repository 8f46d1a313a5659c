/*
 * Reads the current window server session dictionary; the Copy result belongs to the caller and
 * needs CFRelease.
 */
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi.CoreGraphics;

public class CGSession
{
    [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGSessionCopyCurrentDictionary")]
    public static extern nint CGSessionCopyCurrentDictionary();
}
