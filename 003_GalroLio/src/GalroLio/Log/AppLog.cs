using System;
using System.IO;
using System.Threading.Tasks;

namespace GalroLio.Log
{
	/// <summary>
	/// Process-wide logger singleton. The file writer is created lazily by the first entry, so Init
	/// only records settings.
	/// </summary>
	public class AppLog
	{
		private const string Source = "APP_LOG";
		private const string ClsName = "AppLog";

		private string _fileFullName = null;
		private int _fileBackupsCount = 0;
		private int _fileMaxLength = 1048576 * 5;
		public LogBase.OnFileCreateDelegate OnFileCreate = null;

		public string FileFullName
		{
			get => _fileFullName;
			set
			{
				// Null or empty names are ignored, so the previous file stays in use.
				if (string.IsNullOrEmpty(value))
				{
					return;
				}
				// A different name (case-insensitive) stops the current writer, which writes its
				// pending entries, and drops it. The next entry starts a writer on the new file.
				// Setting the same name again keeps the writer.
				if (!string.IsNullOrEmpty(_fileFullName) && !_fileFullName.Equals(value, StringComparison.CurrentCultureIgnoreCase))
				{
					///< The log file(name) has been changed, so stop current concurrent log. It will be recreated when "AddEntry"
					if (_log != null)
					{
						_log.Stop();
						_log = null;
					}
				}
				_fileFullName = value;
			}
		}

		public int FileBackupsCount
		{
			get => _fileBackupsCount;
			set
			{
				_fileBackupsCount = value;
				// Forwarded to a running writer so the change applies without a restart.
				if (_log != null)
				{
					_log.FileBackupsCount = _fileBackupsCount;
				}
			}
		}

		private LoggingLevel _loggingLevel = LoggingLevel.Info;
		public LoggingLevel LoggingLevel
		{
			get => _loggingLevel;
			set
			{
				_loggingLevel = value;
				// The roll threshold follows the level: 10 × 1048576 = 10485760 bytes at Debug,
				// 5242880 otherwise, as at the default level before this setter runs.
				_fileMaxLength = 1048576 * (_loggingLevel == LoggingLevel.Debug ? 10 : 5);
				if (_log != null)
				{
					_log.FileMaxLength = _fileMaxLength;
				}
			}
		}

		private AppLog()
		{
		}

		private static AppLog _instance = null;
		public static AppLog Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new AppLog();
				}
				return _instance;
			}
		}

		public void Init(string fileFullName, LogBase.OnFileCreateDelegate onFileCreate)
		{
			FileFullName = fileFullName;
			OnFileCreate = onFileCreate;
		}

		private ConcurrentLog _log = null;
		private static readonly int ProcessId = Environment.ProcessId;
		private const string DebugType = "DEBUG";
		private const string InfoType = "INFO";
		private const string NoticeType = "NOTICE";
		private const string WarnType = "WARN";
		private const string ErrorType = "ERROR";
		private const string FatalType = "FATAL";

		private void AddEntry(string source, string type, string text)
		{
			// Start does nothing without a file name, and the second check then drops the entry.
			if (_log == null)
			{
				Start();
			}
			if (_log == null)
			{
				return;
			}

			// Empty text is dropped, including the empty string returned by a failed Format.
			if (string.IsNullOrEmpty(text))
			{
				return;
			}

			// Layout is "date time,ms [source.pid] [threadId] TYPE - text".
			_log.AddEntry($"{LogBase.GetDateStamp()} [{source}.{ProcessId}] [{Environment.CurrentManagedThreadId}] {type} - {text}");
		}

		private void Start()
		{
			if (string.IsNullOrEmpty(FileFullName))
			{
				return;
			}

			// The mutex is named after the bare file name, so processes writing a file with that
			// name share one lock.
			_log = new ConcurrentLog(FileFullName, Path.GetFileName(FileFullName), OnFileCreate)
			{
				FileBackupsCount = FileBackupsCount,
				FileMaxLength = _fileMaxLength,
				OnException = new LogBase.OnExceptionDelegate(OnLogException),
			};
		}

		private void OnLogException(string context, Exception ex)
		{
			// IO errors are logged as one line without a stack trace, and other errors with full
			// details. Both go back into this same log.
			if (ex is System.IO.IOException)
			{
				Error(Source, $"{ClsName}.{context}: {ex.GetType().Name} {ex.Message}");
			}
			else
			{
				Error(Source, $"AppLog.{context}", ex);
			}
		}

		public void Flush()
		{
			if (_log != null)
			{
				_log.Flush();
			}
		}

		public void Stop()
		{
			if (_log != null)
			{
				_log.Stop();
				_log = null;
			}
		}

		private string Format(string format, params object[] args)
		{
			try
			{
				if (args == null || args.Length == 0)
				{
					return format;
				}
				return string.Format(format, args);
			}
			catch (Exception ex)
			{
				// Reported on another task. The report has no args, so it is passed through
				// unformatted and cannot fail the same way.
				Task.Run(() =>
				{
					AppLog.Instance.ErrorFormat(AppLog.Source, $"{AppLog.ClsName}.Format('{format}', args) failed: {ex.Message}");
				});
				return string.Empty;
			}
		}

		private string Format(string message, Exception ex)
		{
			try
			{
				string r = message ?? string.Empty;
				if (ex != null)
				{
					// Parts are joined with CRLF on every platform. Inner exceptions are not
					// included.
					r = $"{r}\r\n" +
						$"{ex.GetType().FullName}\r\n" +
						$"{ex.Message}\r\n" +
						$"{ex.StackTrace}";
				}
				return r;
			}
			catch (Exception exInternal)
			{
				Task.Run(() =>
				{
					AppLog.Instance.ErrorFormat(AppLog.Source, $"{AppLog.ClsName}.Format(message, ex) failed: {exInternal.Message}. Original exception: {(ex == null ? "null" : ex.Message)}");
				});
				return string.Empty;
			}
		}

		/// <summary>
		/// Levels compare by enum order, so a lower LoggingLevel lets more entry types through.
		/// </summary>
		private bool IsDebug => LoggingLevel <= LoggingLevel.Debug;

		public void Debug(string source, string message)
		{
			if (IsDebug)
			{
				AddEntry(source, DebugType, message);
			}
		}

		public void DebugFormat(string source, string format, params object[] args)
		{
			if (IsDebug)
			{
				AddEntry(source, DebugType, Format(format, args));
			}
		}

		private bool IsInfo => LoggingLevel <= LoggingLevel.Info;

		public void Info(string source, string message)
		{
			if (IsInfo)
			{
				AddEntry(source, InfoType, message);
			}
		}

		public void InfoFormat(string source, string format, params object[] args)
		{
			if (IsInfo)
			{
				AddEntry(source, InfoType, Format(format, args));
			}
		}

		private bool IsNotice => LoggingLevel <= LoggingLevel.Warning;

		public void Notice(string source, string message)
		{
			if (IsNotice)
			{
				AddEntry(source, NoticeType, message);
			}
		}

		public void NoticeFormat(string source, string format, params object[] args)
		{
			if (IsNotice)
			{
				AddEntry(source, NoticeType, Format(format, args));
			}
		}

		private bool IsWarning => LoggingLevel <= LoggingLevel.Warning;

		public void Warn(string source, string message)
		{
			if (IsWarning)
			{
				AddEntry(source, WarnType, message);
			}
		}

		public void WarnFormat(string source, string format, params object[] args)
		{
			if (IsWarning)
			{
				AddEntry(source, WarnType, Format(format, args));
			}
		}

		private bool IsError => LoggingLevel <= LoggingLevel.Error;

		public void Error(string source, string message)
		{
			if (IsError)
			{
				AddEntry(source, ErrorType, message);
			}
		}

		public void Error(string source, string message, Exception exception)
		{
			if (IsError)
			{
				AddEntry(source, ErrorType, Format(message, exception));
			}
		}

		public void ErrorFormat(string source, string format, params object[] args)
		{
			if (IsError)
			{
				AddEntry(source, ErrorType, Format(format, args));
			}
		}

		private bool IsFatal => LoggingLevel <= LoggingLevel.Error;

		public void Fatal(string source, string message)
		{
			if (IsFatal)
			{
				AddEntry(source, FatalType, message);
			}
		}

		public void Fatal(string source, string message, Exception exception)
		{
			if (IsFatal)
			{
				AddEntry(source, FatalType, Format(message, exception));
			}
		}

		public void FatalFormat(string source, string format, params object[] args)
		{
			if (IsFatal)
			{
				AddEntry(source, FatalType, Format(format, args));
			}
		}
	}
}
