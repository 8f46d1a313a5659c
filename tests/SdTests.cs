using System.Drawing;
using GalroLio.Common;
using GalroLio.Common.Sd;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.SystemInfo;
using GalroLio.DirectConnection;
using GalroLio.FileTransfer;
using GalroLio.Sd;
using Newtonsoft.Json;
using Xunit;

namespace GalroLio.Tests;

/// <summary>
/// The helper started as its Main starts it (EntryPointImplementation), found through SdFiles, with
/// a client connected.
/// </summary>
internal sealed class SdHelper : IDisposable
{
    public readonly Task<int> Run;
    public readonly SdFiles.MacData Data;
    public readonly ChannelClient Client = new(RaChannelConnectionType.Local);

    public SdHelper(bool secure = false)
    {
        // The start warms the settings and the culture up in the background (LanguageHelper last);
        // waiting for it keeps it from making new settings after the stop has disposed them.
        System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = null;
        Run = Task.Factory.StartNew(() => EntryPointImplementation.EntryPoint(new[] { "run", secure.ToString() }), TaskCreationOptions.LongRunning);
        SdFiles.MacData data = null;
        Assert.True(Service.WaitUntil(() => (data = Mine()) != null || Run.IsCompleted), "the helper didn't publish itself");
        Data = data;
        Assert.True(Service.WaitUntil(() => System.Globalization.CultureInfo.DefaultThreadCurrentUICulture != null), "warm-up");
        Assert.True(Client.Connect(Path.Combine(RaFolders.SdPath(), Data.UnixFileName)));
    }

    public static SdFiles.MacData Mine() => SdFiles.Instance.GetSessionsData().FirstOrDefault(item => item.ProcessId == Environment.ProcessId);

    public void Dispose()
    {
        if (!Run.IsCompleted)
            Client.Send("IN-A-TERM");
        Run.Wait(15000);
        Client.NetDisconnect();
    }
}

public class SdTests
{
    private static void SessionConfig(ByteArrayBuilder b, ScreenConfig config)
    {
        b.AppendString(new SdSessionParameters().ToString(), typeof(short));
        b.AppendBool(false);
        b.AppendBool(false);
        b.AppendString(config.ToString(), typeof(int));
    }

    [Fact]
    public void Started_PublishesItselfAndAnswersUnlockAndDisplayConfig()
    {
        using var sd = new SdHelper();
        Assert.False(sd.Data.SecureMode);
        Assert.Equal(CommonOsObjects.App.CurrentSessionId, sd.Data.SessionId);

        // The service's own question, on a second connection.
        Assert.True(SdFiles.Instance.IsProcessSessionLocked(Environment.ProcessId, out var locked));
        Assert.Equal(CommonOsObjects.SysState.CurrentSessionIsLocked(), locked);

        var config = ScreenConfig.FromString(sd.Client.Request("IN-DISP-CFG-REQ").GetString(typeof(int)));
        var monitors = new MonitorsInfo();
        Assert.Equal(monitors.Count, config.MonitorsCount);
        Assert.Equal(monitors.Count, config.ActiveMonitors.Count);
        Assert.Equal(monitors.Count, config.DefaultMonitorResolutions.Count);
    }

    [Fact]
    public void SessionCommands_ReachTheSessionControl()
    {
        using var sd = new SdHelper();
        var config = new ScreenConfig();
        // Before the start a config is only kept.
        sd.Client.Send("IN-S-CFG", b => SessionConfig(b, config));
        sd.Client.Send("IN-S-START");
        // Started, a change that needs a restart asks for one.
        config.DisableAero = true;
        sd.Client.Send("IN-S-CFG", b => SessionConfig(b, config));
        sd.Client.WaitEvent("OUT-RST-S-REQ");

        sd.Client.Send("IN-S-STOP", b => { b.AppendBool(false); b.AppendBool(false); });
        config.DisableAero = false;
        sd.Client.Send("IN-S-CFG", b => SessionConfig(b, config));
        sd.Client.Request("IN-RST-MOD");
        Assert.DoesNotContain(sd.Client.Events, e => e.Command == "OUT-RST-S-REQ");
    }

    [Fact]
    public void FileSystemRequests_WriteListAndReadAFile()
    {
        var folder = Directory.CreateTempSubdirectory("sd-fs").FullName;
        try
        {
            using var sd = new SdHelper();
            var file = Path.Combine(folder, "note.txt");
            int Open(FileMode mode, FileAccess access)
            {
                var reply = sd.Client.Request(FileSystemAccessorCommands.Open, b => { b.AppendString(file, typeof(int)); b.AppendInt((int)mode); b.AppendInt((int)access); });
                Assert.Equal((byte)FileTransferEnums.ErrorCode.None, reply.GetByte());
                reply.GetString(typeof(short));
                return new ByteArrayExtractor(reply.GetBytes(typeof(int))).GetInt();
            }

            var written = Open(FileMode.Create, FileAccess.Write);
            sd.Client.Request(FileSystemAccessorCommands.Write, b => { b.AppendInt(written); b.AppendBytes("hello"u8.ToArray(), typeof(int)); });
            sd.Client.Request(FileSystemAccessorCommands.Close, b => b.AppendInt(written));

            var list = sd.Client.Request(FileSystemAccessorCommands.List, b => b.AppendString(new ListDirectoryRequest { DirectoryName = folder }.ToString(), typeof(int)));
            Assert.Equal((byte)FileTransferEnums.ErrorCode.None, list.GetByte());
            list.GetString(typeof(short));
            var listed = new ByteArrayExtractor(list.GetBytes(typeof(int)));
            Assert.Equal(folder, listed.GetString(typeof(int)));
            var item = Assert.Single(JsonConvert.DeserializeObject<List<FileSystemItem>>(listed.GetString(typeof(int))));
            Assert.Equal(("note.txt", 5L), (item.Name, item.Size));

            var read = Open(FileMode.Open, FileAccess.Read);
            var data = sd.Client.Request(FileSystemAccessorCommands.Read, b => { b.AppendInt(read); b.AppendInt(100); });
            data.GetByte();
            data.GetString(typeof(short));
            Assert.Equal("hello", new ByteArrayExtractor(data.GetBytes(typeof(int))).GetString(typeof(int)));

            // A folder that isn't there, and a stream that was closed.
            var missing = sd.Client.Request(FileSystemAccessorCommands.List, b => b.AppendString(new ListDirectoryRequest { DirectoryName = Path.Combine(folder, "none") }.ToString(), typeof(int)));
            Assert.Equal((byte)FileTransferEnums.ErrorCode.NotFound, missing.GetByte());
            Assert.Equal((byte)FileTransferEnums.ErrorCode.NotFound, sd.Client.Request(FileSystemAccessorCommands.Read, b => { b.AppendInt(written); b.AppendInt(1); }).GetByte());
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void ClipboardAndResetModifications_Answered()
    {
        using var sd = new SdHelper();
        var clip = new RaClipboardData { Format = "FileNames", Data = new byte[] { 1, 2 } };
        sd.Client.SendNetCommand("IN-CLIP", clip.ToBinary());
        sd.Client.Request("IN-RST-MOD");
        Assert.Equal(clip.ToBinary(), ClipboardDataHelper.Current.ToBinary());

        // A paste of the remote files asks the engine for them.
        ClipboardFiles.Instance.OnPasteRemoteFilesRequest(true, "viewer-7", ClipboardFiles.Instance.SerializeFiles(new List<string> { "/r/a.txt", "/r/b.txt" }), "/home/u/Desktop");
        var request = new ByteArrayExtractor(sd.Client.WaitEvent("OUT_FT_SEND_REQ").Data);
        Assert.Equal("viewer-7", request.GetString(typeof(byte)));
        var items = FileSystemItemsRequest.FromString(request.GetString(typeof(int)));
        Assert.Equal(FileSystemItemsRequest.RequestType.Download, items.Type);
        Assert.Equal(new[] { "/r/a.txt", "/r/b.txt" }, items.Items);
        Assert.Equal("/home/u/Desktop", items.DstDirectory);
    }

    [Fact]
    public void Terminate_EndsEntryPointAndLeavesSdFiles()
    {
        var sd = new SdHelper();
        sd.Client.Send("IN-A-TERM");
        Assert.True(sd.Run.Wait(15000));
        Assert.Equal(0, sd.Run.Result);
        Assert.Null(SdHelper.Mine());
        Assert.False(File.Exists(Path.Combine(RaFolders.SdPath(), sd.Data.UnixFileName)));
        sd.Dispose();
    }

    [Theory]
    [InlineData("run")]
    [InlineData("start", "false")]
    public void BadStartArguments_EndWithOneAndPublishNothing(params string[] args)
    {
        Assert.Equal(1, EntryPointImplementation.EntryPoint(args));
        Assert.Null(SdHelper.Mine());
    }

    [Fact]
    public void TruncatedCommandData_IsRefusedAndTheChannelGoesOn()
    {
        using var sd = new SdHelper();
        // No reply command: no answer; a file request cut short: Failed.
        sd.Client.Send("IN-DISP-CFG-REQ");
        sd.Client.Send(FileSystemAccessorCommands.Read);
        Assert.Equal((byte)FileTransferEnums.ErrorCode.Failed, sd.Client.Request(FileSystemAccessorCommands.Read).GetByte());
        Assert.NotNull(ScreenConfig.FromString(sd.Client.Request("IN-DISP-CFG-REQ").GetString(typeof(int))));
        Assert.False(sd.Run.IsCompleted);
    }

    [Fact]
    public void ScreenConfig_StringRoundTrip()
    {
        var config = new ScreenConfig(true)
        {
            MonitorsCount = 2,
            MultiMonitorMode = MultiMonitorMode.AllMonitorsOnMultipleWindows,
            BitmapQualityMode = BitmapQualityMode.HighQuality,
            BitmapSizeMode = BitmapSizeMode.Size75,
            DefaultMonitorResolutions = new List<ScreenResolution> { new(1920, 1080) },
            InputControl = { BlackScreen = true, LockInput = true },
            Vdd = { Enabled = true, ClientMonitors = new List<ActiveMonitorConfig> { new() { Index = 0, Size = new Size(2560, 1440), Resolutions = { new(2560, 1440) } } } }
        };
        config.UpdateActiveMonitorIndexes(-1);
        config.ActiveMonitorByIndex(1).ScreenRect = new Rectangle(1920, 0, 1280, 1024);
        config.ActiveMonitorByIndex(1).Size = new Size(1280, 1024);

        var copy = ScreenConfig.FromString(config.ToString());

        Assert.Equal(config.ToString(), copy.ToString());
        Assert.Equal(-1, copy.PrimaryMonitorIndex);
        Assert.Equal(new[] { 0, 1 }, copy.GetActiveMonitorIndexes());
        Assert.Equal(new Rectangle(1920, 0, 1280, 1024), copy.ActiveMonitorByIndex(1).ScreenRect);
        Assert.Equal(new Size(2560, 1440), copy.Vdd.ClientMonitors[0].Size);
        Assert.True(copy.ActiveMonitorsConfigMatch(config));
        Assert.Null(ScreenConfig.FromString("{not json"));
    }
}
