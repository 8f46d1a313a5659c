using System;
using GalroLio.Log;

namespace GalroLio.Sd;

/// <summary>
/// The session helper's log (source RA_SD), in AppLog.
/// </summary>
internal static class Logger {
	private const string Source = "RA_SD";

	public static void Notice(string message) => AppLog.Instance.Notice(Source, message);

	public static void Error(string message) => AppLog.Instance.Error(Source, message);

	public static void Error(string message, Exception exception) => AppLog.Instance.Error(Source, message, exception);
}
