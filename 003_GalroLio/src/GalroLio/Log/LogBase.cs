using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace GalroLio.Log
{
	/// <summary>
	/// Any thread queues entries, and a 100 ms timer writes them in batches. Each write holds an
	/// ILogLocker so several writers can share one file.
	/// </summary>
	public abstract class LogBase
	{
		private const bool UseConsole = false;

		private readonly ConcurrentQueue<string> _logQueue = new ConcurrentQueue<string>();

		private readonly string _fileFullName;
		private readonly string _dirName;
		private readonly string _fileName;
		private readonly ILogLocker _locker = null;

		public delegate void OnExceptionDelegate(string context, Exception ex);
		public OnExceptionDelegate OnException = null;
		private readonly OnFileCreateDelegate _onFileCreate;

		public int FileBackupsCount = 0;
		public int FileMaxLength = 0;

		private System.Threading.Timer _writeTimer = null;
		private DateTime _lastRollingCheckTime = DateTime.MinValue;
		private List<string> _leftLines = new List<string>();
		private readonly object _writeSync = new object();

		public delegate void OnFileCreateDelegate(string file);

		protected LogBase(string fileFullName, ILogLocker locker, OnFileCreateDelegate onFileCreate)
		{
			_fileFullName = fileFullName;
			_dirName = Path.GetDirectoryName(_fileFullName) ?? string.Empty;
			_fileName = Path.GetFileName(_fileFullName);
			_locker = locker;
			_onFileCreate = onFileCreate;

			Start();
		}

		public string FileFullName => _fileFullName;

		protected void Start()
		{
			_writeTimer?.Dispose();
			_writeTimer = new System.Threading.Timer(WriteTimerCallback, null, 100, 100);
		}

		public void Flush()
		{
			lock (_writeSync) WriteToFile(true);
		}

		public void Stop()
		{
			try
			{
				_writeTimer?.Dispose();
			}
			catch (Exception)
			{ }
			_writeTimer = null;

			lock (_writeSync) WriteToFile(true);
		}

		public void AddEntry(string text)
		{
			_logQueue.Enqueue(text);
		}

		private void WriteTimerCallback(object state)
		{
			lock (_writeSync) WriteToFile();
		}

		private void WriteToFile(bool finContext = false)
		{
			///< Check if the log folder exists
			if (!Directory.Exists(_dirName))
			{
				// While the folder is missing, entries stay queued. Nothing here creates it.
				return;
			}

			///< Attention Since Windows Platform can use mutex to sync log writing, use one thread to hold all relative content.
			if (_logQueue.IsEmpty && _leftLines.Count == 0)
			{
				return;
			}

			bool hasLocked = false;
			// Lines kept from a failed lock attempt go first, so order is preserved.
			List<string> dequeueLines = new List<string>(_leftLines);
			_leftLines.Clear();
			try
			{
				// Count is read once, so lines added during the drain wait for the next tick.
				int count = _logQueue.Count;
				for (int i = 0; i < count; ++ i)
				{
					if (_logQueue.TryDequeue(out string line))
					{
						dequeueLines.Add(line);
					}
				}

				if (dequeueLines.Count == 0)
				{
					return;
				}

				if (_locker.EnterLock())
				{
					hasLocked = true;
					// Flush and Stop skip rolling and only append.
					if (!finContext)
					{
						RollFile();
					}

					// Checked before appending, so the callback fires once per new file, including
					// after a roll deleted it.
					bool isNewFile = !File.Exists(_fileFullName);
					File.AppendAllLines(_fileFullName, dequeueLines);
					dequeueLines = null;
					if (isNewFile)
					{
						_onFileCreate?.Invoke(_fileFullName);
					}
					// During the "finContext", a completed/finish flag place for multi-process.
					if (finContext && OperatingSystem.IsWindows())
					{
						// Flush(true) pushes OS buffers to disk before the lock is released to
						// another process.
						using (FileStream fs = new FileStream(_fileFullName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
						{
							fs.Flush(true);
						}
					}
				}
				else
				{
					///< Backup the lines, to write it again until the operation is successful.
					_leftLines = dequeueLines;
				}
			}
			catch (Exception exInternal)
			{
				// Failures are reported through OnException, and lines not yet written are kept for
				// the next write. The lock is still released below.
				if (dequeueLines != null)
				{
					_leftLines = dequeueLines;
				}
				OnException?.Invoke(nameof(WriteToFile), exInternal);
			}

			if (hasLocked)
			{
				_locker.ExitLock();
			}
		}

		private void RollFile()
		{
			try
			{
				///< Parameter check
				if (FileMaxLength <= 0)
				{
					return;
				}
				if (FileBackupsCount < 1)
				{
					return;
				}

				///< Check every 10 minutes
				bool checkRolling;
				if (_lastRollingCheckTime == DateTime.MinValue)
				{
					checkRolling = false;
					_lastRollingCheckTime = DateTime.Now;
				}
				else
				{
					// The first call only starts the clock, so size is first checked more than 10
					// minutes later, and a file can grow past FileMaxLength in between.
					checkRolling = DateTime.Now.Subtract(_lastRollingCheckTime).TotalMinutes > 10;
				}

				if (checkRolling)
				{
					FileInfo fi = new FileInfo(_fileFullName);

					// Backups shift up before the current file is copied. With FileBackupsCount 3,
					// .2 goes to .3, .1 to .2, the current file to .1, and the old .3 is
					// overwritten.
					if (fi.Exists && FileMaxLength > 0 && fi.Length >= FileMaxLength)
					{
						/// <summary>
						/// 移动相关文件
						/// </summary>
						for (int cnt = FileBackupsCount - 1; cnt > 0; --cnt)
						{
							string tFile = Path.Combine(_dirName, $"{_fileName}.{cnt}");
							if (File.Exists(tFile))
							{
								File.Copy(tFile, Path.Combine(_dirName, $"{_fileName}.{cnt + 1}"), true);
							}
						}

						/// <summary>
						/// 备份当前文件,并删除文件
						/// </summary>
						File.Copy(_fileFullName, Path.Combine(_dirName, _fileName + ".1"), true);
						// Deleting lets the append that follows create a fresh file and fire the
						// create callback.
						File.Delete(_fileFullName);
					}

					_lastRollingCheckTime = DateTime.Now;
				}
			}
			catch (Exception exInternal)
			{
				OnException?.Invoke(nameof(RollFile), exInternal);
			}
		}

		
		public static string GetDateStamp()
		{
			DateTime now = DateTime.Now;
			// Local time with milliseconds after a comma, e.g. "HH:mm:ss,045".
			return $"{now:yyyy-MM-dd HH:mm:ss},{now.Millisecond:D3}";
		}
	}
}
