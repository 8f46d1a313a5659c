/*
 * LogBase that guards writes with an in-process flag instead of a mutex. It defaults to one backup
 * and 1048576 bytes before rolling. Its own write failures are reported through Logger, and so
 * land in AppLog's file rather than this one. AddExceptionEntry spreads one exception over several
 * queued lines.
 */
using System;

namespace GalroLio.Log
{
	public class SimpleLog : LogBase
	{
		private const string ClsName = "SimpleLog";

		public SimpleLog(string fileFullName, OnFileCreateDelegate onFileCreate = null) : base(fileFullName, new LockByVariable(), onFileCreate)
		{
			// Set after the base constructor has already started the write timer.
			FileBackupsCount = 1;
			FileMaxLength = 1048576;
			OnException = new OnExceptionDelegate(OnLogException);
		}

		public void AddEntry(string text, bool addDateStampPrefix = false)
		{
			if (addDateStampPrefix)
			{
				// The stamp uses the same format as AppLog's lines.
				text = $"{GetDateStamp()} {text}";
			}
			base.AddEntry(text);
		}

		private void OnLogException(string context, Exception ex)
		{
			if (ex is System.IO.IOException)
			{
				Logger.Error($"{ClsName}.{context}: {ex.GetType().Name} {ex.Message}");
			}
			else
			{
				Logger.Error($"SimpleLog.{context}", ex);
			}
		}

		public void AddExceptionEntry(string baseInfo, Exception ex)
		{
			try
			{
				// Only this first line carries a date stamp; the lines that follow are raw text.
				AddEntry(baseInfo, true);
				if (!string.IsNullOrEmpty(ex.StackTrace))
				{
					AddEntry(ex.StackTrace);
				}

				if (ex.InnerException != null)
				{
					// Only the inner exception's type and message are written, not its stack
					// trace.
					AddEntry($"Inner exception: {ex.InnerException.GetType().Name} {ex.InnerException.Message}");
				}

				if (ex is AggregateException exAggregate)
				{
					AddEntry("Inner exceptions:");
					foreach (var e in exAggregate.InnerExceptions)
					{
						AddEntry($"{e.GetType().Name} {e.Message}");
						if (!string.IsNullOrEmpty(e.StackTrace))
						{
							AddEntry(e.StackTrace);
						}
					}
				}
			}
			catch (Exception exInternal)
			{
				// A null exception also ends up here, after the base line has already been queued.
				Logger.Error($"SimpleLog.AddExceptionEntry", exInternal);
			}
		}
	}
}
