/*
 * Thin static facade over the shared application log: each method forwards its arguments unchanged
 * to the same-named method on Log.AppLog.Instance, adding the fixed source tag as the first
 * argument. The Format variants pass a format string and params array through instead of a
 * finished message, and Error and Fatal have overloads that also pass an exception.
 */
using Log = GalroLio.Log;

namespace JaldaNo;

internal static class Logger
{
    /// <summary>
    /// Passed as the source on every call below, so all entries written through this class share
    /// one tag.
    /// </summary>
    private const string Source = "RA_SERVICE";

    #region public functions
    public static void Debug(string message)
    {
        Log.AppLog.Instance.Debug(Source, message);
    }

    public static void DebugFormat(string format, params object[] args)
    {
        Log.AppLog.Instance.DebugFormat(Source, format, args);
    }

    public static void Info(string message)
    {
        Log.AppLog.Instance.Info(Source, message);
    }

    public static void InfoFormat(string format, params object[] args)
    {
        Log.AppLog.Instance.InfoFormat(Source, format, args);
    }

    public static void Notice(string message)
    {
        Log.AppLog.Instance.Notice(Source, message);
    }

    public static void NoticeFormat(string format, params object[] args)
    {
        Log.AppLog.Instance.NoticeFormat(Source, format, args);
    }

    public static void Warn(string message)
    {
        Log.AppLog.Instance.Warn(Source, message);
    }

    public static void WarnFormat(string format, params object[] args)
    {
        Log.AppLog.Instance.WarnFormat(Source, format, args);
    }

    public static void Error(string message)
    {
        Log.AppLog.Instance.Error(Source, message);
    }

    /// <summary>
    /// Used by the catch blocks in AppStarter and AutoUpdate, with the calling method's name as the
    /// message.
    /// </summary>
    public static void Error(string message, Exception exception)
    {
        Log.AppLog.Instance.Error(Source, message, exception);
    }

    public static void ErrorFormat(string format, params object[] args)
    {
        Log.AppLog.Instance.ErrorFormat(Source, format, args);
    }

    public static void Fatal(string message)
    {
        Log.AppLog.Instance.Fatal(Source, message);
    }

    public static void Fatal(string message, Exception exception)
    {
        Log.AppLog.Instance.Fatal(Source, message, exception);
    }

    public static void FatalFormat(string format, params object[] args)
    {
        Log.AppLog.Instance.FatalFormat(Source, format, args);
    }
    #endregion
}
