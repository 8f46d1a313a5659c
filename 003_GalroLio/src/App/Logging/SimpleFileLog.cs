/*
 * Single-process log file built on the buffered writer: entries are queued and written by its
 * timer, and the file is rolled to one .1 copy once it reaches 1 MB. Its own write errors are
 * reported into the application log through LogFacade. WriteException spreads one exception over
 * several lines, and only the first line is timestamped.
 */
using System;
using System.IO;

namespace App.Logging;

/// <summary>
/// Lightweight file log.
/// </summary>
public class SimpleFileLog : BufferedFileWriter
{
    private const string Prefix = "SimpleLog";
    /// <summary>Constructor</summary>
    public SimpleFileLog(string filePath, FileCreatedHandler onFileCreate = null) : base(filePath, new SingleProcessLock(), onFileCreate)
    {
        // With RetainCount 1 the roll loop does not run: the file is copied to name.1, replacing
        // any older copy, and then deleted.
        RetainCount = 1;
        MaxFileSize = 1048576;
        ErrorHandler = OnWriteError;
    }
    /// <summary>Adds log lines.</summary>
    public void WriteEntry(string line, bool addTimestamp = false)
    {
        if (addTimestamp)
            line = Timestamp() + " " + line;
        base.Enqueue(line);
    }
    private void OnWriteError(string method, Exception ex)
    {
        if (ex is IOException ioException)
            LogFacade.Error($"{Prefix}.{method}: {ioException.GetType().Name} {ioException.Message}");
        else
            LogFacade.Error($"{Prefix}.{method}", ex);
    }
    /// <summary>Adds an exception log entry.</summary>
    public void WriteException(string message, Exception exception)
    {
        try
        {
            WriteEntry(message, true);
            // A null exception throws here, after the message line is already queued; the catch
            // reports it through LogFacade.
            if (!string.IsNullOrEmpty(exception.StackTrace))
                WriteEntry(exception.StackTrace);
            if (exception.InnerException != null)
                WriteEntry($"Inner exception: {exception.InnerException.GetType().Name} {exception.InnerException.Message}");
            if (exception is AggregateException ge)
            {
                WriteEntry("Inner exceptions:");
                foreach (Exception inner in ge.InnerExceptions)
                {
                    WriteEntry(inner.GetType().Name + " " + inner.Message);
                    if (!string.IsNullOrEmpty(inner.StackTrace))
                        WriteEntry(inner.StackTrace, false);
                }
            }
        }
        catch (Exception ex)
        {
            LogFacade.Error("SimpleLog.AddExceptionEntry", ex);
        }
    }
}
