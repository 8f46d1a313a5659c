/*
 * Static facade that forwards each call to the AppLog singleton with a fixed source tag. Callers
 * pass only the message, format arguments or exception. Level filtering, formatting and queuing
 * all happen in AppLog. Messages logged here therefore land in the same file as AppLog's own
 * entries.
 */
using System;

namespace GalroLio.Log
{
	internal static class Logger
	{
		/// <summary>
		/// Appears as the source inside the bracket of every line logged through this class.
		/// </summary>
		private const string Source = "RA_LOG";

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

		/// <summary>
		/// The exception's type, message and stack trace are appended to the message by AppLog.
		/// </summary>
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

		/// <summary>
		/// Same expansion as Error with an exception, tagged FATAL.
		/// </summary>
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
