/*
 * Adds a procedure name to each message and passes it to the shared Logger. Warnings are written
 * at error level and are told apart only by the " warn" text after the name.
 */
#region

using System;
using GalroLio.Log;


#endregion

namespace GalroLio.MacOsApi;

public class ExHelper
{
    #region Public Api

    public static void HandleError(string procName, Exception ex)
    {
        Logger.Error(procName, ex);
    }

    public static void HandleError(string procName, string message)
    {
        Logger.Error(procName + ": " + message);
    }

    /// <summary>
    /// Only the exception's type name and message go into the text; the exception object itself is
    /// not passed on.
    /// </summary>
    public static void HandleWarning(string procName, Exception ex)
    {
        Logger.Error($"{procName} warn: {ex.GetType().Name}, {ex.Message}");
    }

    public static void HandleWarning(string procName, string message)
    {
        Logger.Error(procName + " warn: " + message);
    }

    public static void HandleNotice(string procName, string message)
    {
        Logger.Notice(procName + ": " + message);
    }

    public static void HandleDebug(string procName, string message)
    {
        Logger.Debug(procName + ": " + message);
    }

    #endregion
}
