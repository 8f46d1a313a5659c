using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace App.Logging;

/// <summary>
/// A rolling log file.
/// </summary>
public abstract class BufferedFileWriter
{
    /// <summary>Path to log file.</summary>
    private readonly string filePath;
    private readonly string directory;
    private readonly string fileName;
    private readonly ILogLock fileLock;
    /// <summary>
    /// Producers only enqueue; the timer thread drains the queue into the file.
    /// </summary>
    private readonly ConcurrentQueue<string> queue = new();
    private DateTime lastRollCheck = DateTime.MinValue;
    private Timer timer;
    /// <summary>Callback for errors.</summary>
    public WriteErrorHandler ErrorHandler;
    /// <summary>Called when file is created with path.</summary>
    private readonly FileCreatedHandler onFileCreate;
    /// <summary>How many rolled files to keep.</summary>
    public int RetainCount;
    /// <summary>The file size limitation (0 = no limit).</summary>
    public int MaxFileSize;
    /// <summary>List of failed lines, waiting to be written.</summary>
    private List<string> pendingLines = new();
    /// <summary>Serializes Flush, Close and the timer callback around WriteToFile.</summary>
    private readonly object writeSync = new();
    /// <summary>
    /// Signature of the callback for write errors.
    /// </summary>
    public delegate void WriteErrorHandler(string method, Exception ex);
    /// <summary>
    /// Delegate for OnFileCreate
    /// </summary>
    /// <param name="logPath">Path to new log file.</param>
    public delegate void FileCreatedHandler(string logPath);
    /// <summary>
    /// Initializes rolling log file.
    /// </summary>
    /// <param name="filePath">Path to file</param>
    /// <param name="fileLock">Lock guarding the file</param>
    /// <param name="onFileCreate">When the log file is being created for the first time</param>
    protected BufferedFileWriter(string filePath, ILogLock fileLock, FileCreatedHandler onFileCreate)
    {
        this.filePath = filePath;
        directory = Path.GetDirectoryName(this.filePath) ?? string.Empty;
        fileName = Path.GetFileName(this.filePath);
        this.fileLock = fileLock;
        this.onFileCreate = onFileCreate;
        StartTimer();
    }
    ///<summary>Path to log file.</summary>
    public string GetFilePath() => filePath;
    /// <summary>Setup timer and callback</summary>
    protected void StartTimer()
    {
        timer?.Dispose();
        // Writes every 100 ms, starting 100 ms after construction.
        timer = new(OnTimer, null, 100, 100);
    }
    /// <summary>Writes the queued lines now and flushes them to disk.</summary>
    public void Flush() { lock (writeSync) WriteToFile(true); }
    /// <summary>Stops the timer and writes the queued lines.</summary>
    public void Close()
    {
        // Stops the timer before the final write so the two do not run at the same time.
        try { timer?.Dispose(); } catch { }
        timer = null;
        lock (writeSync) WriteToFile(true);
    }
    /// <summary>Append line to collection.</summary>
    public void Enqueue(string line) => queue.Enqueue(line);
    private void OnTimer(object state) { lock (writeSync) WriteToFile(false); }
    private void WriteToFile(bool flush = false)
    {
        // While the directory does not exist, lines stay queued and nothing is written.
        if (!Directory.Exists(directory))
            return;
        if (queue.IsEmpty && pendingLines.Count == 0)
            return;
        bool locked = false;
        List<string> lines = new(pendingLines);
        pendingLines.Clear();
        try
        {
            // Bounded by the count at the start, so lines arriving during the drain wait for the
            // next pass.
            for (var k = queue.Count; k > 0; k--)
            {
                if (queue.TryDequeue(out var s))
                    lines.Add(s);
            }
            if (lines.Count == 0)
                return;
            if (fileLock.TryAcquire())
            {
                locked = true;
                // ROLL
                if (!flush)
                    RollFile();
                // APPEND
                var isNew = !File.Exists(filePath);
                File.AppendAllLines(filePath, lines);
                lines = null;
                // The callback runs only when this write created the file.
                if (isNew)
                    onFileCreate?.Invoke(filePath);
                if (flush && OperatingSystem.IsWindows())
                {
                    using var stream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
                    stream.Flush(true);
                }
            }
            else
                pendingLines = lines;
        }
        catch (Exception ex)
        {
            if (lines != null)
                pendingLines = lines;
            ErrorHandler?.Invoke(nameof(WriteToFile), ex);
        }
        // Released outside the try so a failed write still frees the lock for other processes.
        if (locked)
            fileLock.Release();
    }
    private void RollFile()
    {
        try
        {
            if (MaxFileSize <= 0) return;
            if (RetainCount < 1) return;
            bool flag;
            // The first call only records the time, so the size is first checked about ten minutes
            // after the first timed write.
            if (lastRollCheck == DateTime.MinValue)
            {
                flag = false;
                lastRollCheck = DateTime.Now;
            }
            else
                flag = DateTime.Now.Subtract(lastRollCheck).TotalMinutes > 10.0;
            // Checks the size at most once every ten minutes, so a file can grow past MaxFileSize
            // until the next check.
            if (flag)
            {
                FileInfo fileInfo = new(filePath);
                if (fileInfo.Exists && MaxFileSize > 0 && fileInfo.Length >= MaxFileSize)
                {
                    // Shifts the older copies up one slot, oldest first. With RetainCount 3: .2
                    // goes to .3, .1 goes to .2, then the live file goes to .1 and is deleted.
                    for (int index = RetainCount - 1; index > 0; --index)
                    {
                        var str = Path.Combine(directory, $"{fileName}.{index}");
                        if (File.Exists(str))
                            File.Copy(str, Path.Combine(directory, $"{fileName}.{(index + 1).ToString()}"), true);
                    }
                    File.Copy(filePath, Path.Combine(directory, fileName + ".1"), true);
                    File.Delete(filePath);
                }
                lastRollCheck = DateTime.Now;
            }
        }
        catch (Exception ex)
        {
            ErrorHandler?.Invoke("RollFile", ex);
        }
    }
    /// <summary>Timestamp in ISO format</summary>
    public static string Timestamp()
    {
        DateTime now = DateTime.Now;
        // Example: "2024-01-02 03:04:05,006", with milliseconds padded to three digits after a
        // comma.
        return $"{now:yyyy-MM-dd HH:mm:ss},{now.Millisecond:D3}";
    }
}
