/*
 * Debug-only trace writer that appends lines prefixed with the ticks elapsed since the object was
 * constructed. Every public method carries Conditional attributes, so calls to them are compiled
 * out unless DEBUG or MACDEBUG is defined where the call is made. Even then, Print writes only
 * while AppLog's level is Debug. The underlying SimpleLog is created lazily on the first Print. It
 * begins with a wall-clock stamp and the optional header. After Close, the next Print starts a new
 * SimpleLog, which writes the stamp and header again.
 */
using System;
using System.Diagnostics;

namespace GalroLio.Log
{
	public class DebugToFile
	{
		public DebugToFile(string fileName, int maxFileSize)
		{
			// A maxFileSize of 0 leaves SimpleLog's own default length in place.
			_fileName = fileName;
			_header = null;
			_maxFileSize = maxFileSize;
		}

		public DebugToFile(string fileName, string header = null, int maxFileSize = 0)
		{
			_fileName = fileName;
			_header = header;
			_maxFileSize = maxFileSize;
		}

		[Conditional("DEBUG")]
		[Conditional("MACDEBUG")]
		public void Close()
		{
			lock (this)
			{
				if (_writer == null)
				{
					return;
				}

				// Stop writes whatever is still queued before the writer is dropped.
				_writer.Stop();
				_writer = null;
			}
		}

		private readonly long _startTicks = DateTime.Now.Ticks;
		private readonly string _fileName;
		private readonly string _header;
		private readonly int _maxFileSize;
		private SimpleLog _writer = null;

		[Conditional("DEBUG")]
		[Conditional("MACDEBUG")]
		public void Print(string format, params object[] arg)
		{
			Print(string.Format(format, arg));
		}

		[Conditional("DEBUG")]
		[Conditional("MACDEBUG")]
		public void Print(string formatStr, object arg0)
		{
			object[] arg = { arg0 };
			Print(formatStr, arg);
		}

		[Conditional("DEBUG")]
		[Conditional("MACDEBUG")]
		public void Print(string formatStr, object arg0, object arg1)
		{
			object[] arg = { arg0, arg1 };
			Print(formatStr, arg);
		}

		[Conditional("DEBUG")]
		[Conditional("MACDEBUG")]
		public void Print(string formatStr, object arg0, object arg1, object arg2)
		{
			object[] arg = { arg0, arg1, arg2 };
			Print(formatStr, arg);
		}

		[Conditional("DEBUG")]
		[Conditional("MACDEBUG")]
		public void Print(string outStr)
		{
			if (AppLog.Instance.LoggingLevel != LoggingLevel.Debug)
			{
				return;
			}

			// Ticks are 100 ns units, so an entry printed 1.5 s after construction is prefixed
			// "15000000:".
			string entry = $"{DateTime.Now.Ticks - _startTicks}:{outStr}";
			EnsureStart();
			lock (this)
			{
				var writer = _writer;
				if (writer == null)
				{
					return;
				}
				writer.AddEntry(entry, false);
			}
		}

		[Conditional("DEBUG")]
		[Conditional("MACDEBUG")]
		private void EnsureStart()
		{
			if (_writer != null)
			{
				///< Started
				return;
			}

			lock (this)
			{
				// Created under the lock so the start stamp and header are queued ahead of any
				// entry.
				_writer = new SimpleLog(_fileName);
				if (_maxFileSize != 0)
				{
					_writer.FileMaxLength = _maxFileSize;
				}
				var now = DateTime.Now;
				_writer.AddEntry($"{now:yyyy-MM-dd HH:mm:ss},{now.Millisecond:D3}", false);

				if (_header != null)
				{
					_writer.AddEntry(_header, false);
				}
			}
		}
	}
}
