using System.Reflection;
using System.Text.RegularExpressions;
using GalroLio.Base;
using GalroLio.Log;
using Xunit;

namespace GalroLio.Tests;

public class LogTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("galrolio-log").FullName;

    public void Dispose()
    {
        AppLog.Instance.Stop();
        Directory.Delete(_dir, true);
    }

    private static LogBase Writer() =>
        (LogBase)typeof(AppLog).GetField("_log", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppLog.Instance);

    [Fact]
    public void AppLogWritesEachLevelInItsLineFormatAndDropsLowerLevels()
    {
        string file = Path.Combine(_dir, "app.log");
        string created = null;
        AppLog.Instance.Init(file, f => created = f);
        AppLog.Instance.LoggingLevel = LoggingLevel.Info;

        AppLog.Instance.Debug("SRC", "debug line");
        AppLog.Instance.Info("SRC", "info line");
        AppLog.Instance.NoticeFormat("SRC", "notice {0}", 7);
        AppLog.Instance.Warn("SRC", "warn line");
        AppLog.Instance.Error("SRC", "error line", new InvalidOperationException("boom"));
        AppLog.Instance.Fatal("SRC", "fatal line");
        AppLog.Instance.Stop();

        string text = File.ReadAllText(file);
        Assert.Equal(file, created);
        Assert.DoesNotContain("debug line", text);
        int pid = Environment.ProcessId;
        foreach (var (type, msg) in new[] { ("INFO", "info line"), ("NOTICE", "notice 7"), ("WARN", "warn line"), ("ERROR", "error line"), ("FATAL", "fatal line") })
        {
            Assert.Matches(new Regex($@"^\d{{4}}-\d\d-\d\d \d\d:\d\d:\d\d,\d{{3}} \[SRC\.{pid}\] \[\d+\] {type} - {msg}", RegexOptions.Multiline), text);
        }
        Assert.Contains("System.InvalidOperationException\r\nboom", text);
    }

    [Fact]
    public void AppLogRollsBySizeKeepingTheBackupCount()
    {
        string file = Path.Combine(_dir, "roll.log");
        AppLog.Instance.Init(file, null);
        AppLog.Instance.LoggingLevel = LoggingLevel.Info;
        AppLog.Instance.FileBackupsCount = 2;
        AppLog.Instance.Info("SRC", "round 1 " + new string('x', 200));
        LogBase writer = Writer();
        writer.FileMaxLength = 100;
        Thread.Sleep(400);
        for (int round = 2; round <= 4; round++)
        {
            // The size is checked at most every 10 minutes: make the last check older than that.
            typeof(LogBase).GetField("_lastRollingCheckTime", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(writer, DateTime.Now.AddMinutes(-11));
            AppLog.Instance.Info("SRC", $"round {round} " + new string('x', 200));
            Thread.Sleep(400);
        }
        AppLog.Instance.Stop();

        Assert.Contains("round 4", File.ReadAllText(file));
        Assert.Contains("round 3", File.ReadAllText(file + ".1"));
        Assert.Contains("round 2", File.ReadAllText(file + ".2"));
        Assert.False(File.Exists(file + ".3"));
    }

    [Fact]
    public void AppLogStopFlushesWhatIsQueued()
    {
        string file = Path.Combine(_dir, "stop.log");
        AppLog.Instance.Init(file, null);
        AppLog.Instance.LoggingLevel = LoggingLevel.Info;
        for (int i = 0; i < 50; i++)
        {
            AppLog.Instance.Info("SRC", $"queued {i}");
        }
        AppLog.Instance.Stop();
        Assert.Equal(50, File.ReadAllLines(file).Length);
    }

    [Fact]
    public void AppLogKeepsLinesWhoseWriteFailedForTheNextWrite()
    {
        string file = Path.Combine(_dir, "held.log");
        Directory.CreateDirectory(file);
        AppLog.Instance.Init(file, null);
        AppLog.Instance.LoggingLevel = LoggingLevel.Info;
        AppLog.Instance.Info("SRC", "kept line");
        Thread.Sleep(400);
        Directory.Delete(file);
        AppLog.Instance.Stop();
        Assert.Contains("kept line", File.ReadAllText(file));
    }

    [Fact]
    public void SimpleLogWritesEntriesAndExceptions()
    {
        string file = Path.Combine(_dir, "simple.log");
        var log = new SimpleLog(file);
        log.AddEntry("plain entry");
        Exception ex;
        try { throw new AggregateException("outer", new IOException("inner io")); } catch (Exception e) { ex = e; }
        log.AddExceptionEntry("failed here", ex);
        log.Stop();

        string[] lines = File.ReadAllLines(file);
        Assert.Equal("plain entry", lines[0]);
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d,\d{3} failed here$", lines[1]);
        Assert.Contains("Inner exception: IOException inner io", lines);
        Assert.Contains("Inner exceptions:", lines);
    }

    [Fact]
    public void GlobalMutexIsCreatedOnceThenOpened()
    {
        string name = BaseOsObjects.GlobalObjectName($"Tests/Mutex\\{Guid.NewGuid():N}");
        Assert.Matches(@"^Global\\tests_mutex_[0-9a-f]{32}$", name);

        using var first = BaseOsObjects.Sync.CreateGlobalMutex(false, name, out bool createdFirst);
        using var second = BaseOsObjects.Sync.CreateGlobalMutex(false, name, out bool createdSecond);
        Assert.True(createdFirst);
        Assert.False(createdSecond);
    }

    [Fact]
    public void DebugLogFileWritesPrintsAtDebugLevelUntilTerminated()
    {
        AppLog.Instance.LoggingLevel = LoggingLevel.Debug;
        string id = DebugLogFiles.Instance.Add(_dir, "Trace.log", "header line");
        DebugLogFiles.Instance.Get(id).Print("value {0} and {1}", 1, "two");
        DebugLogFiles.Instance.Terminate();
        AppLog.Instance.LoggingLevel = LoggingLevel.Info;

        string[] lines = File.ReadAllLines(Path.Combine(_dir, "Trace.log"));
        Assert.Equal("header line", lines[1]);
        Assert.Matches(@"^\d+:value 1 and two$", lines[2]);
        Assert.Throws<KeyNotFoundException>(() => DebugLogFiles.Instance.Get(id));
    }
}
