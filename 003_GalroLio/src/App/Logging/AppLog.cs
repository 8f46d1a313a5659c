using System;
using System.IO;
using System.Threading.Tasks;
using GalroLio.Log;

namespace App.Logging;

/// <summary>A rolling log file</summary>
public class AppLogger
{
    /// <summary>Number of rolled log files kept.</summary>
    public int GetRetainCount()
    {
        return retainCount;
    }

    /// <summary>Sets the number of rolled log files kept.</summary>
    public void SetRetainCount(int value)
    {
        // An already open file takes the new count at once; otherwise it is picked up when the
        // file is first created.
        retainCount = value;
        if (logFile != null)
            logFile.RetainCount = retainCount;
    }

    /// <summary>Level of detail logged</summary>
    public LoggingLevel GetLevel()
    {
        return level;
    }

    /// <summary>
    ///  Sets the level of detail logged.
    ///  The size of the log file before rolling is 10 MB at debug level, otherwise 5 MB.
    /// </summary>
    public void SetLevel(LoggingLevel value)
    {
        level = value;
        // Converts megabytes to bytes: 1048576 is 1 MB, so Debug gives 10485760 bytes and every
        // other level 5242880.
        maxFileSize = 1048576 * (level == LoggingLevel.Debug ? 10 : 5);
        // An open file takes the new limit at once; otherwise CreateLogFile applies it.
        if (logFile != null)
            logFile.MaxFileSize = maxFileSize;
    }
    private string logDirectory;
    /// <summary>Path to the log file. Cannot be an empty string.</summary>
    public string LogDirectory
    {
        get => logDirectory;
        set
        {
            // Null or empty values are ignored, so the directory, once set, can never be cleared.
            if (string.IsNullOrEmpty(value)) return;
            // A change of directory, ignoring case, closes the current file; the next entry
            // reopens it at the new path. The first assignment and setting the same path leave it
            // open.
            if (!string.IsNullOrEmpty(logDirectory) && !logDirectory.Equals(value, StringComparison.CurrentCultureIgnoreCase) && logFile != null)
            {
                logFile.Close();
                logFile = null;
            }
            logDirectory = value;
        }
    }
    /// <summary>Called when file is created</summary>
    public BufferedFileWriter.FileCreatedHandler FileCreated;
    /// <summary>Level name for debug entries</summary>
    private const string LevelDebug = "DEBUG";
    /// <summary>Level name for info entries</summary>
    private const string LevelInfo = "INFO";
    /// <summary>Level name for notice entries</summary>
    private const string LevelNotice = "NOTICE";
    /// <summary>Level name for warning entries</summary>
    private const string LevelWarn = "WARN";
    /// <summary>Level name for error entries</summary>
    private const string LevelError = "ERROR";
    /// <summary>Level name for fatal entries</summary>
    private const string LevelFatal = "FATAL";
    /// <summary>Source of the logger's own entries</summary>
    private const string SelfSource = "APP_LOG";
    /// <summary>Prefix for logging.</summary>
    private const string SelfPrefix = "AppLog";
    /// <summary>Id of the current process</summary>
    private static readonly int ProcessId = Environment.ProcessId;
    /// <summary>Number of rolled log files kept.</summary>
    private int retainCount;
    /// <summary>Private FileSize limitation of logfile.</summary>
    private int maxFileSize = 1048576 * 5;
    /// <summary>Private logging level</summary>
    private LoggingLevel level = LoggingLevel.Info;
    /// <summary>Singleton reference</summary>
    private static AppLogger instance;
    private SharedFileLog logFile;

    /// <summary>
    /// Private so that GetInstance is the only way to obtain the logger.
    /// </summary>
    private AppLogger()
    {
    }
    /// <summary>Instance</summary>
    public static AppLogger GetInstance()
    {
        // Lazy creation with no locking; two threads calling this for the first time at once could
        // each see null.
        if (instance == null)
            instance = new();
        return instance;
    }
    /// <summary>
    /// Initialize the rolling log file. This *must* be done before Trace or Error is called for the first.
    /// </summary>
    /// <param name="filePath">Path to the file</param>
    /// <param name="onFileCreate">When the log file is being created for the first time</param>
    public void Configure(string filePath, BufferedFileWriter.FileCreatedHandler onFileCreate)
    {
        // Goes through the property, so an empty path leaves the previous one in place and a new
        // path closes the open file.
        LogDirectory = filePath;
        FileCreated = onFileCreate;
    }
    /// <summary>
    /// Creates the file on first use. Nothing is written while no directory is configured, and
    /// empty text is dropped without an entry.
    /// </summary>
    private void WriteLine(string source, string levelName, string text)
    {
        if (logFile == null)
            CreateLogFile();
        if (logFile == null)
            return;
        if (string.IsNullOrEmpty(text))
            return;
        // Example line: "2024-01-02 03:04:05,006 [APP_LOG.1234] [7] ERROR - text", with the
        // process id and then the managed thread id.
        logFile.Enqueue($"{BufferedFileWriter.Timestamp()} [{source}.{ProcessId}] [{Environment.CurrentManagedThreadId}] {levelName} - {text}");
    }
    private void CreateLogFile()
    {
        if (string.IsNullOrEmpty(LogDirectory))
            return;
        // The file name of the path doubles as the name of the lock shared between processes, so
        // every process logging to the same path uses the same lock.
        logFile = new(LogDirectory, Path.GetFileName(LogDirectory), FileCreated)
        {
            RetainCount = GetRetainCount(),
            MaxFileSize = maxFileSize,
            ErrorHandler = OnWriteError
        };
    }
    /// <summary>
    /// I/O errors are logged with only their type and message; any other error is logged with its
    /// stack trace.
    /// </summary>
    private void OnWriteError(string method, Exception ex)
    {
        if (ex is IOException ioException)
            LogError("APP_LOG", $"{SelfPrefix}.{method}: {ioException.GetType().Name} {ioException.Message}");
        else
            LogError("APP_LOG", $"{SelfPrefix}.{method}", ex);
    }
    /// <summary>Writes the queued entries to the file now.</summary>
    public void Flush() => logFile?.Flush();
    /// <summary>Cleans up usage of disk file</summary>
    public void Close()
    {
        if (logFile == null)
            return;
        logFile.Close();
        logFile = null;
    }
    /// <summary>
    /// With no args the text is returned unformatted, so braces in a plain message do not throw.
    /// </summary>
    private string Format(string format, params object[] args)
    {
        try
        {
            if (args == null || args.Length == 0)
                return format;
            return string.Format(format, args);
        }
        catch (Exception ex)
        {
            // The failure is logged on another task, not from inside this call, and the empty
            // result makes WriteLine drop the entry.
            Task.Run(() => LogError("APP_LOG", "{0}.Format('{1}', args) failed: {2}", SelfPrefix, format, ex.Message));
            return string.Empty;
        }
    }
    private string FormatWithException(string message, Exception exception)
    {
        try
        {
            // A null message becomes empty, so an entry holding only the exception text is still
            // written.
            string str = message ?? string.Empty;
            if (exception != null)
                str = $"{str}\r\n{exception.GetType().FullName}\r\n{exception.Message}\r\n{exception.StackTrace}";
            return str;
        }
        catch (Exception ex)
        {
            // Reports the formatting failure on another task together with the original
            // exception's message; the entry itself is dropped.
            Task.Run(() => LogError("APP_LOG", "{0}.Format(message, ex) failed: {1}. Original exception: {2}", SelfPrefix, ex.Message, exception == null ? "null" : exception.Message));
            return string.Empty;
        }
    }

    /// <summary>Whether debug-level entries are written.</summary>
    private bool IsDebugEnabled() => GetLevel() <= LoggingLevel.Debug;
    ///<summary>Write a debug-level log entry.</summary>
    public void LogDebug(string source, string message)
    {
        if (!IsDebugEnabled())
            return;
        WriteLine(source, "DEBUG", message);
    }

    /// <summary>Write a debug-level formatted log entry.</summary>
    public void LogDebug(string source, string format, params object[] args)
    {
        if (!IsDebugEnabled())
            return;
        WriteLine(source, "DEBUG", Format(format, args));
    }

    ///<summary>Whether info-level entries are written.</summary>
    private bool IsInfoEnabled() => GetLevel() <= LoggingLevel.Info;
    ///<summary>Write an info-level log entry.</summary>
    public void LogInfo(string source, string message)
    {
        if (!IsInfoEnabled())
            return;
        WriteLine(source, "INFO", message);
    }

    /// <summary>Write an info-level log entry. If the text contains {0}, {1}, ..., they will be formatted with args.</summary>
    public void LogInfo(string source, string format, params object[] args)
    {
        if (!IsInfoEnabled())
            return;
        WriteLine(source, "INFO", Format(format, args));
    }

    ///<summary>Whether notice entries are written.</summary>
    private bool IsNoticeEnabled() => GetLevel() <= LoggingLevel.Warning;
    ///<summary>Write a notice log entry.</summary>
    public void LogNotice(string source, string message)
    {
        if (!IsNoticeEnabled())
            return;
        WriteLine(source, LevelNotice, message);
    }

    /// <summary>Write a formatted notice log entry.</summary>
    public void LogNotice(string source, string format, params object[] args)
    {
        if (!IsNoticeEnabled())
            return;
        WriteLine(source, LevelNotice, Format(format, args));
    }

    ///<summary>Whether warning-level entries are written.</summary>
    private bool IsWarnEnabled() => GetLevel() <= LoggingLevel.Warning;
    ///<summary>Write a warning-level log entry.</summary>
    public void LogWarn(string source, string message)
    {
        if (!IsWarnEnabled())
            return;
        WriteLine(source, LevelWarn, message);
    }

    /// <summary>Write a formatted warning-level log entry.</summary>
    public void LogWarn(string source, string format, params object[] args)
    {
        if (!IsWarnEnabled())
            return;
        WriteLine(source, LevelWarn, Format(format, args));
    }

    ///<summary>Whether error-level entries are written.</summary>
    private bool IsErrorEnabled() => GetLevel() <= LoggingLevel.Error;
    ///<summary>Write an error-level log entry.</summary>
    public void LogError(string source, string message)
    {
        if (!IsErrorEnabled())
            return;
        WriteLine(source, LevelError, message);
    }
    ///<summary>Write an exception log entry.</summary>
    public void LogError(string source, string message, Exception ex)
    {
        if (!IsErrorEnabled())
            return;
        WriteLine(source, LevelError, FormatWithException(message, ex));
    }

    /// <summary>Write an error formatted log entry.</summary>
    public void LogError(string source, string format, params object[] args)
    {
        if (!IsErrorEnabled())
            return;
        WriteLine(source, LevelError, Format(format, args));
    }

    ///<summary>Whether fatal-level entries are written.</summary>
    private bool IsFatalEnabled() => GetLevel() <= LoggingLevel.Fatal;
    ///<summary>Write a fatal-level log entry.</summary>
    public void LogFatal(string source, string message)
    {
        if (!IsFatalEnabled())
            return;
        WriteLine(source, LevelFatal, message);
    }

    /// <summary>Write an exception log entry.</summary>
    public void LogFatal(string source, string message, Exception ex)
    {
        if (!IsFatalEnabled())
            return;
        WriteLine(source, LevelFatal, FormatWithException(message, ex));
    }
    
    /// <summary>Write a fatal-level log entry.</summary>
    public void LogFatal(string source, string format, params object[] args)
    {
        if (!IsFatalEnabled())
            return;
        WriteLine(source, LevelFatal, Format(format, args));
    }
}

/// <summary>A rolling log file.</summary>
public class SharedFileLog : BufferedFileWriter
{
    /// <summary>Initializes rolling log file.</summary>
    /// <param name="filePath">Path to file</param>
    /// <param name="lockName">Name of the lock shared between processes</param>
    /// <param name="onFileCreate">When the log file is being created for the first time</param>
    public SharedFileLog(string filePath, string lockName, FileCreatedHandler onFileCreate) : base(filePath, new NamedMutexLock(lockName), onFileCreate) { }
}
