/*
 * Static shortcuts that pass every call to the AppLogger singleton with a fixed source tag, so
 * entries show as [RA_LOG.<process id>]; level filtering, formatting and opening the file happen
 * inside AppLogger.
 */
using System;

namespace App.Logging;

internal static class LogFacade
{
    private const string Source = "RA_LOG";

    public static void Debug(string message) => AppLogger.GetInstance().LogDebug(Source, message);
    /// <summary>
    /// With args the text goes through string.Format; a bad format yields an empty string, which
    /// AppLogger then drops instead of writing.
    /// </summary>
    public static void Debug(string message, params object[] args) => AppLogger.GetInstance().LogDebug(Source, message, args);

    public static void Info(string message) => AppLogger.GetInstance().LogInfo(Source, message);
    public static void Info(string message, params object[] args) => AppLogger.GetInstance().LogInfo(Source, message, args);

    public static void Notice(string message) => AppLogger.GetInstance().LogNotice(Source, message);
    public static void Notice(string message, params object[] args) => AppLogger.GetInstance().LogNotice(Source, message, args);

    public static void Warn(string message) => AppLogger.GetInstance().LogWarn(Source, message);
    public static void Warn(string message, params object[] args) => AppLogger.GetInstance().LogWarn(Source, message, args);

    public static void Error(string message) => AppLogger.GetInstance().LogError(Source, message);
    /// <summary>
    /// An Exception argument binds here, not to the params overload, so the entry adds the
    /// exception's type, message and stack trace on separate lines.
    /// </summary>
    public static void Error(string message, Exception ex) => AppLogger.GetInstance().LogError(Source, message, ex);
    public static void Error(string message, params object[] args) => AppLogger.GetInstance().LogError(Source, message, args);

    public static void Fatal(string message) => AppLogger.GetInstance().LogFatal(Source, message);
    public static void Fatal(string message, Exception ex) => AppLogger.GetInstance().LogFatal(Source, message, ex);
    public static void Fatal(string message, params object[] args) => AppLogger.GetInstance().LogFatal(Source, message, args);
}
