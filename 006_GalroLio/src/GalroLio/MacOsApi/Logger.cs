/*
 * Forwards every logging call to AppLog.Instance with the fixed source tag RA_MACOSAPI, so every
 * message logged through it carries that source. Each level has a plain-message overload and a
 * format overload, and Error and Fatal also accept an exception. Call sites in this namespace can
 * log without repeating the tag.
 */
using System;
using GalroLio.Log;


namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Being static and internal, it holds no state and can be reached only from within this
    /// assembly.
    /// </summary>
    internal static class Logger
    {
        /// <summary>
        /// Passed as the first argument of every AppLog call below; the format overloads pass
        /// format and args through unchanged and leave the formatting to AppLog.
        /// </summary>
        private const string Source = "RA_MACOSAPI";

        public static void Debug(string message)
        {
            AppLog.Instance.Debug(Source, message);
        }

        public static void DebugFormat(string format, params object[] args)
        {
            AppLog.Instance.DebugFormat(Source, format, args);
        }

        public static void Info(string message)
        {
            AppLog.Instance.Info(Source, message);
        }

        public static void InfoFormat(string format, params object[] args)
        {
            AppLog.Instance.InfoFormat(Source, format, args);
        }

        public static void Notice(string message)
        {
            AppLog.Instance.Notice(Source, message);
        }

        public static void NoticeFormat(string format, params object[] args)
        {
            AppLog.Instance.NoticeFormat(Source, format, args);
        }

        public static void Warn(string message)
        {
            AppLog.Instance.Warn(Source, message);
        }

        public static void WarnFormat(string format, params object[] args)
        {
            AppLog.Instance.WarnFormat(Source, format, args);
        }

        public static void Error(string message)
        {
            AppLog.Instance.Error(Source, message);
        }

        public static void Error(string message, Exception exception)
        {
            AppLog.Instance.Error(Source, message, exception);
        }

        public static void ErrorFormat(string format, params object[] args)
        {
            AppLog.Instance.ErrorFormat(Source, format, args);
        }

        public static void Fatal(string message)
        {
            AppLog.Instance.Fatal(Source, message);
        }

        public static void Fatal(string message, Exception exception)
        {
            AppLog.Instance.Fatal(Source, message, exception);
        }

        public static void FatalFormat(string format, params object[] args)
        {
            AppLog.Instance.FatalFormat(Source, format, args);
        }
    }
}
