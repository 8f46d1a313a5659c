using System;
using System.Diagnostics;
using GalroLio.Log;

namespace App.Logging;

/// <summary>
/// Debug-only trace log. Calls to its Conditional methods are removed at the call sites unless
/// DEBUG or MACDEBUG is defined.
/// </summary>
public class TraceLog
{
    private readonly string logPath;
    private readonly string header;
    private SimpleFileLog log;
    // creation time, in ticks
    private readonly long startTicks = DateTime.Now.Ticks;
    private readonly int maxFileSize;

    /// <summary>Initialize</summary>
    public TraceLog(string logPath, int maxFileSize)
    {
        this.logPath = logPath;
        header = null;
        this.maxFileSize = maxFileSize;
    }
    /// <summary>Initialize</summary>
    /// <param name="logPath">Path to log file</param>
    /// <param name="header">Optional header for log file, only added when file created</param>
    /// <param name="maxFileSize">File size limit, 0 keeps the default</param>
    public TraceLog(string logPath, string header = null, int maxFileSize = 0)
    {
        this.logPath = logPath;
        this.header = header;
        this.maxFileSize = maxFileSize;
    }

    /// <summary>Close the underlying log file.</summary>
    [Conditional("DEBUG")]
    [Conditional("MACDEBUG")]
    public void Close()
    {
        // Guards log against a Trace running on another thread at the same time.
        lock (this)
        {
            if (log == null)
                return;
            log.Close();
            log = null;
        }
    }
    /// <summary>Write information to the log</summary>
    [Conditional("DEBUG")]
    [Conditional("MACDEBUG")]
    public void Trace(string format, params object[] arg)
    {
        Trace(string.Format(format, arg));
    }

    /// <summary>Write information to the log</summary>
    [Conditional("DEBUG")]
    [Conditional("MACDEBUG")]
    public void Trace(string format, object arg0)
    {
        Trace(format, new object[] { arg0 });
    }
    /// <summary>Write information to the log</summary>
    [Conditional("DEBUG")]
    [Conditional("MACDEBUG")]
    public void Trace(string format, object arg0, object arg1)
    {
        Trace(format, new object[] { arg0, arg1 });
    }
    /// <summary>Write information to the log</summary>
    [Conditional("DEBUG")]
    [Conditional("MACDEBUG")]
    public void Trace(string format, object arg0, object arg1, object arg2)
    {
        Trace(format, new object[] { arg0, arg1, arg2 });
    }
    /// <summary>Write information to the log</summary>
    [Conditional("DEBUG")]
    [Conditional("MACDEBUG")]
    public void Trace(string message)
    {
        // Messages are written only when the application logger is at exactly Debug level.
        if (AppLogger.GetInstance().GetLevel() != LoggingLevel.Debug) return; // only in DEBUG
        var t = $"{(DateTime.Now.Ticks - startTicks)}:{message}";
        lock (this)
        {
            Open();
            var current = log;
            // Writes nothing until a file has been opened.
            if (current == null) return; // may not be initialized yet!
            current.WriteEntry(t);
        }
    }

    [Conditional("DEBUG")]
    [Conditional("MACDEBUG")]
    private void Open()
    {
        // Checked outside the lock; the check is not repeated inside it.
        if (log != null) return;
        lock (this)
        {
            log = new(logPath);
            // Zero keeps the SimpleFileLog default of 1048576 bytes.
            if (maxFileSize != 0)
                log.MaxFileSize = maxFileSize;
            DateTime now = DateTime.Now;
            // The first entry of each file records when it was opened.
            log.WriteEntry($"{now:yyyy-MM-dd HH:mm:ss},{now.Millisecond:D3}");
            if (header != null)
                log.WriteEntry(header);
        }
    }
}
