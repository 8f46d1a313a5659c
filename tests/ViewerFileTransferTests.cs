using System.Reflection;
using GalroLio.Client;
using GalroLio.Common;
using GalroLio.FileTransfer;
using Xunit;

namespace GalroLio.Tests;

/// <summary>
/// A viewer's session as OutgoingConnectionStarter joins its engine: the display, the starter and then the
/// file transfer UI as the handlers; the remote side of the loopback is this machine.
/// </summary>
public class ViewerFileTransferTests : IDisposable
{
    private readonly string _remote = Directory.CreateTempSubdirectory("remote-").FullName;
    private readonly string _local = Directory.CreateTempSubdirectory("local-").FullName;

    public void Dispose()
    {
        Directory.Delete(_remote, true);
        Directory.Delete(_local, true);
    }

    private static EventsRecorder Recorder<T>(out T handler) where T : class
    {
        handler = DispatchProxy.Create<T, EventsRecorder>();
        return (EventsRecorder)(object)handler;
    }

    // The events carry the live item: a finished transfer's later events may still be queued, so the direction is checked too.
    private static TransferFileItem Ended(EventsRecorder files, bool isIncoming)
    {
        TransferFileItem item;
        while ((item = (TransferFileItem)files.Wait(nameof(IFileTransferEventsHandler.OnFileItemEvent))[0]).IsIncoming != isIncoming || item.Task.InProgress) { }
        return item;
    }

    [Fact]
    public void OnceTheWindowIsShownTheSessionConnectsAndItsFileTransferListsAndCopiesBothWays()
    {
        var connection = new OutgoingConnection();
        ICoreClientControl client = new CoreClient();
        var shown = false;
        Recorder<IDisplay>(out var display).Answer = name => name == nameof(IDisplay.Ready) ? shown : null;
        var events = Recorder<ICoreClientEventsHandler>(out var starter);
        client.SetConnection(connection);
        client.SetDisplayClient(display);
        client.SetEventsHandler(starter);
        client.Start();
        Thread.Sleep(200);
        Assert.Empty(events.Calls);
        shown = true;
        Assert.Equal(SioState.Connecting, events.Wait(nameof(ICoreClientEventsHandler.OnConnectionStateChanged))[0]);
        Assert.Equal(SioState.Connected, events.Wait(nameof(ICoreClientEventsHandler.OnConnectionStateChanged))[0]);
        Assert.True(connection.ControlEnabled);

        var transfer = client.GetFileTransferControl();
        var files = Recorder<IFileTransferEventsHandler>(out var fileTransferUi);
        transfer.SetEventsHandler(fileTransferUi);
        File.WriteAllText(Path.Combine(_remote, "a.txt"), "remote file");
        transfer.ListDirectory(new ListDirectoryRequest { DirectoryName = _remote, NewDirectoryName = "new" });
        var listing = files.Wait(nameof(IFileTransferEventsHandler.OnDirectoryList));
        Assert.Equal(FileTransferEnums.ErrorCode.None, listing[2]);
        Assert.Equal(["new", "a.txt"], ((List<FileSystemItem>)listing[4]).Select(i => i.Name));

        client.SendFileTransferSendRequest(new FileSystemItemsRequest { Items = [Path.Combine(_remote, "a.txt")], DstDirectory = _local });
        var download = Ended(files, true);
        Assert.Equal(FileTransferEnums.ItemState.Completed, download.State);
        Assert.Equal("remote file", File.ReadAllText(Path.Combine(_local, "a.txt")));

        transfer.SendByRequest(new FileSystemItemsRequest { Items = [_local], DstDirectory = Path.Combine(_remote, "new") }, out var error);
        Assert.Null(error);
        var upload = Ended(files, false);
        Assert.Equal(FileTransferEnums.ItemState.Completed, upload.State);
        Assert.Equal("remote file", File.ReadAllText(Path.Combine(_remote, "new", Path.GetFileName(_local), "a.txt")));

        client.SetDisplayClient(null);
        client.Terminate();
        Assert.Equal(SioState.Disconnecting, events.Wait(nameof(ICoreClientEventsHandler.OnConnectionStateChanged))[0]);
        Assert.Equal(SioState.Disconnected, events.Wait(nameof(ICoreClientEventsHandler.OnConnectionStateChanged))[0]);
    }
}
