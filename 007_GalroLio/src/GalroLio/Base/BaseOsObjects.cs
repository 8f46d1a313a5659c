/*
 * Picks one platform-specific ISync in the static constructor and exposes it, plus a helper that
 * builds Global-prefixed mutex names.
 */
using System;
using System.Runtime.InteropServices;

namespace GalroLio.Base;

public class BaseOsObjects
{
    private static readonly ISync _sync;

    static BaseOsObjects()
    {
        if (OperatingSystem.IsWindows())
        { _sync = new WinSync(); }
        else
        { _sync = new MacSync(); }
    }

    public static ISync Sync
    {
        get { return _sync; }
    }

    /// <summary>
    /// Slashes become underscores before lowercasing, so "A/B" yields "Global\a_b".
    /// </summary>
    public static string GlobalObjectName(string name)
    { return "Global\\" + name.Replace('\\', '_').Replace('/', '_').ToLower(); }
}
