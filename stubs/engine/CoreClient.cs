// Stand-in for the viewer's remote-desktop engine (relay transport to the server, screen decoding, input
// injection, file transfer, chat and clipboard channels): it is the product's native engine, which no package
// provides and which can't run here (no relay session or remote screen to reach). Its transport is a loopback to this machine: once the display is ready (IDisplay.Ready, the
// viewer's window shown) its own thread reports Connecting, then Connected with this machine as the server
// and full control, and sends no picture (the viewer shows its empty screen); Terminate reports
// Disconnecting, then Disconnected, and it retries only when asked to (RetryConnection). The file transfer
// is real: the remote side's listings (with new folder and delete) and the transfers both ways go through
// the shared FileSystemAccessor on this machine's disk, answered from their own threads to the file
// transfer's events handler (listing; each file pending, its parts, its end). Chat, clipboard, input and
// the session's commands have no remote side to go to and are only logged; what the display asks of the
// session (new connection, options, window) goes to the events handler as the engine would pass it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalroLio.Common;
using GalroLio.Common.Screen;
using GalroLio.FileTransfer;
using GalroLio.Log;
using GalroLio.Server;

namespace GalroLio.Client
{
    public class CoreClient : ICoreClientControl, IDisplayEventsHandler, IFileTransferControl
    {
        private const string NoEngine = "no remote session: the loopback stand-in carries only the file transfer";
        private const string NotConnected = "not connected";
        private const int PartSize = 1024 * 1024;

        private OutgoingConnection _connection;
        private IDisplay _display;
        private ICoreClientEventsHandler _eventsHandler;
        private IFileTransferEventsHandler _fileTransferEventsHandler;
        private ServerCredentials _serverCredentials;
        private volatile bool _terminated;
        private readonly IFileSystemAccessor _accessor = new FileSystemAccessor();
        // Each direction's tasks since it was last idle: their totals are the transfer's.
        private readonly List<TransferTask> _sendTasks = new List<TransferTask>();
        private readonly List<TransferTask> _receiveTasks = new List<TransferTask>();

        public void SetConnection(OutgoingConnection outgoingConnection) => _connection = outgoingConnection;

        public void SetDisplayClient(IDisplay display)
        {
            _display = display;
            if (_display == null)
                return;
            _display.SetEventsHandler(this);
            _display.SetConnection(_connection);
        }

        public void SetEventsHandler(ICoreClientEventsHandler eventsHandler) => _eventsHandler = eventsHandler;

        public void SetServerCredentials(ServerCredentials serverCredentials)
        {
            _serverCredentials = serverCredentials;
            _display?.SetServerCredentials(serverCredentials);
        }

        public void Start()
        {
            Logger.Notice($"CoreClient.Start({_connection.ServerIdentity.Credentials.Id})");
            _terminated = false;
            new Thread(Connect) { IsBackground = true, Name = "CoreClient" }.Start();
        }

        /// <summary>
        /// The engine's thread: nothing is reported before the display is ready (the viewer drops states
        /// until its window is shown), then the loopback connects with this machine as the server.
        /// </summary>
        private void Connect()
        {
            while (!_terminated && _display?.Ready() != true)
                Thread.Sleep(50);
            if (_terminated)
                return;
            SetState(SioState.Connecting);
            _connection.ServerIdentity.SystemInfo = new RaSystemInfo(true);
            _connection.ServerIdentity.VersionInfo = new RaVersionInfo(true);
            _connection.ClientId = Guid.NewGuid().ToString("N");
            _connection.ControlState = ClientControlState.FullControl;
            _connection.ControlEnabled = true;
            if (!_terminated)
                SetState(SioState.Connected);
        }

        public void Terminate()
        {
            _terminated = true;
            if (_connection == null || _connection.State == SioState.Disconnected)
                return;
            CancelFileTransfer(null, null);
            _connection.ControlState = ClientControlState.Disconnected;
            _connection.ControlEnabled = false;
            SetState(SioState.Disconnecting);
            SetState(SioState.Disconnected);
        }

        private void SetState(SioState state)
        {
            _connection.PreviousState = _connection.State;
            _connection.State = state;
            Logger.Notice($"CoreClient: {_connection.PreviousState} -> {state}");
            _display?.RefreshConnectionState();
            _eventsHandler?.OnConnectionStateChanged(state);
        }

        private void NotSent(string what) => Logger.Warn($"CoreClient: {what} not sent, {NoEngine}");

        public IFileTransferControl GetFileTransferControl() => this;
        public void SendLocalClipboardData(RaClipboardData data) => NotSent("clipboard");
        public void SendChatText(string chatComputerName, string text) => NotSent("chat text");
        public void SendChatTypeNotification(string chatComputerName, bool startedButStopped) => NotSent("chat typing");

        /// <summary>
        /// A download: the server (this machine) sends the request's items into its DstDirectory; what it
        /// can't send comes back as the request's error.
        /// </summary>
        public void SendFileTransferSendRequest(FileSystemItemsRequest request) => Task.Run(() =>
        {
            try
            {
                Transfer(request, true);
            }
            catch (Exception e)
            {
                _eventsHandler?.OnFileTransferSendRequestError(_connection.ClientId, e.Message);
            }
        });

        public void SendFileTransferSendRequestError(string error) => NotSent("file transfer error");

        // IDisplayEventsHandler: the viewer's input and answers.
        public void OnMouseEvent(int monitorIndex, List<MouseBriefInput> mouseBriefInputs) { }
        public void OnKeyboardEvent(List<KeyboardBriefInput> keyboardBriefInputs) { }
        public void OnFilesDropEvent(int monitorIndex, System.Drawing.Point mousePoint, string filesInfo) => NotSent("dropped files");
        public void PasswordEntered(EnterPassword password) => NotSent("password");
        public void RsaPublicKeyEntered(EnterRsaPublicKey rsaPublicKey) => NotSent("public key");
        public void DisplayComputerNameEntered(EnterStringValue displayComputerName) => NotSent("computer name");
        public void MissingUnattendedAccessLicenseHandled(ConfirmJoinSessionMode confirmJoinSessionMode) => NotSent("join session answer");
        public void UnattendedAccessCredentialsEntered(EnterUserCredentials userCredentials) => NotSent("credentials");
        public void FullScreenMessageBoxCompleted(byte contextId) { }
        public void SendCommandLineCommand(string command) => NotSent("command line");
        public void RetryConnection() => Start();
        // The loopback is never lost, so the viewer offers no automatic retry.
        public bool IsRetryConnectionEnabled() => false;
        public bool IsServerShutdownInProgress() => false;
        public bool SessionRecordingInProgress => false;
        public void SendClientControlRequest() => NotSent("control request");
        public void SendCtrlAltDel() => NotSent("Ctrl+Alt+Del");
        public void SendWindowsPassword(string password) => NotSent("Windows password");
        public void SendSwitchRolesGeneralRequest() => NotSent("switch roles request");
        public void SendSwitchRolesGeneralResponse(bool result) => NotSent("switch roles answer");
        public void SendAppUpdateRequest() => NotSent("update request");
        public void SendInactivityCancellation() => NotSent("inactivity cancellation");
        public void ToggleSessionRecording() => NotSent("recording toggle");
        public void OnConfigChangeRequest() => NotSent("screen settings");
        public string GetWebRtcConnectionStatistics() => null;
        public void OnShowOrCloseChatRequest(ShowChatRequestEventArgs showChatRequest) => _eventsHandler?.OnShowOrCloseChatRequest(showChatRequest);
        public void StartNewOutgoingConnection() => _eventsHandler?.StartNewOutgoingConnection();
        public List<OutgoingConnection> GetOutgoingConnections(bool activeOnly) => _eventsHandler?.GetOutgoingConnections(activeOnly) ?? new List<OutgoingConnection>();
        public void ActivateConnectionWindow(string clientId) => _eventsHandler?.ActivateConnectionWindow(clientId);
        public void ShowOptions(Type optionsCategoryControlType, Type defaultCategoryControlType, bool overrideManagedLimitations) =>
            _eventsHandler?.ShowOptions(optionsCategoryControlType, defaultCategoryControlType, overrideManagedLimitations);

        // IFileTransferControl: the remote side is this machine, through the shared FileSystemAccessor.
        public bool InProgress => SendInProgress || ReceiveInProgress;
        public bool SendInProgress => InProgressOf(_sendTasks);
        public int SendProgress => ProgressOf(_sendTasks);
        public ulong ActiveSendDataLength => LengthOf(_sendTasks);
        public bool ReceiveInProgress => InProgressOf(_receiveTasks);
        public int ReceiveProgress => ProgressOf(_receiveTasks);
        public ulong ActiveReceiveDataLength => LengthOf(_receiveTasks);
        public void SetEventsHandler(IFileTransferEventsHandler eventsHandler) => _fileTransferEventsHandler = eventsHandler;

        private static bool InProgressOf(List<TransferTask> tasks) { lock (tasks) return tasks.Any(t => t.InProgress); }
        private static int ProgressOf(List<TransferTask> tasks) { lock (tasks) return tasks.Count == 0 ? 0 : (int)tasks.Average(t => t.Progress); }
        private static ulong LengthOf(List<TransferTask> tasks) { lock (tasks) return (ulong)tasks.Sum(t => t.Items.Sum(i => i.Length)); }

        /// <summary>
        /// Cancels the items fileIds, or with none every item (dialogValue true: the sent ones, false: the
        /// received ones, null: all) that hasn't ended.
        /// </summary>
        public void CancelFileTransfer(object dialogValue, List<Guid> fileIds)
        {
            List<TransferFileItem> items;
            lock (_sendTasks) lock (_receiveTasks)
                items = _sendTasks.Concat(_receiveTasks).SelectMany(t => t.Items).ToList();
            foreach (var item in items.Where(i => fileIds?.Count > 0 ? fileIds.Contains(i.Id) : dialogValue == null || (bool)dialogValue != i.IsIncoming))
            {
                lock (item)
                {
                    if (item.State is not (FileTransferEnums.ItemState.Pending or FileTransferEnums.ItemState.InProgress))
                        continue;
                    item.State = FileTransferEnums.ItemState.Cancelled;
                    item.ErrorCode = FileTransferEnums.ErrorCode.Cancelled;
                }
                _fileTransferEventsHandler?.OnFileItemEvent(item);
            }
        }

        /// <summary>
        /// Lists the remote side's folder, after the request's new folder and deletions (DirectoryHelper);
        /// the answer comes from the engine's thread.
        /// </summary>
        public void ListDirectory(ListDirectoryRequest request) => Task.Run(() =>
        {
            var errorCode = FileTransferEnums.ErrorCode.Failed;
            var errorDescription = NotConnected;
            List<FileSystemItem> items = null;
            if (_connection.State == SioState.Connected)
                errorCode = new DirectoryHelper(_accessor).OnListDirectoryRequest(0, request, out items, out errorDescription);
            _fileTransferEventsHandler?.OnDirectoryList(request.DirectoryName, request.KnownFolderId, errorCode, errorDescription, items);
        });

        /// <summary>
        /// An upload: this side's items go into the remote side's DstDirectory. An item that can't be read
        /// is the request's error; the files' progress and end go to the events handler.
        /// </summary>
        public void SendByRequest(FileSystemItemsRequest request, out string error)
        {
            error = null;
            try
            {
                Transfer(request, false);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        /// <summary>
        /// Makes the request's task (a folder's files with their path below it; its folders are made at
        /// the destination), reports its files pending and copies them on a thread of their own.
        /// </summary>
        private void Transfer(FileSystemItemsRequest request, bool isIncoming)
        {
            if (_connection.State != SioState.Connected)
                throw new InvalidOperationException(NotConnected);
            var task = new TransferTask();
            var sources = new List<string>();
            foreach (var path in request.Items)
                AddItems(task, sources, request, isIncoming, path, string.Empty);
            var tasks = isIncoming ? _receiveTasks : _sendTasks;
            lock (tasks)
            {
                if (!tasks.Any(t => t.InProgress))
                    tasks.Clear();
                tasks.Add(task);
            }
            foreach (var item in task.Items)
                _fileTransferEventsHandler?.OnFileItemEvent(item);
            Task.Run(() =>
            {
                for (var i = 0; i < task.Items.Count; i++)
                    Copy(task.Items[i], sources[i]);
            });
        }

        private void AddItems(TransferTask task, List<string> sources, FileSystemItemsRequest request, bool isIncoming, string path, string subdirectory)
        {
            var name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            if (Directory.Exists(path))
            {
                // Listed before its copy is made, so that a folder copied into itself isn't walked again.
                var items = _accessor.GetDirectoryItems(path);
                var folder = Path.Combine(subdirectory, name);
                _accessor.CreateDirectory(Path.Combine(request.DstDirectory, folder));
                foreach (var item in items)
                    AddItems(task, sources, request, isIncoming, Path.Combine(path, item.Name), folder);
                return;
            }
            var length = new FileInfo(path).Length;
            task.Items.Add(new TransferFileItem
            {
                Task = task, Id = Guid.NewGuid(), Name = name, OriginalName = name, DstDirectoryName = request.DstDirectory,
                SubdirectoryName = subdirectory, Length = length, PartsCount = (int)((length + PartSize - 1) / PartSize),
                IsIncoming = isIncoming, RequestType = request.Type
            });
            sources.Add(path);
        }

        /// <summary>
        /// Copies a file part by part, under a free name at the destination (name (2).ext when the name is
        /// taken); a cancelled file is removed.
        /// </summary>
        private void Copy(TransferFileItem item, string source)
        {
            try
            {
                var path = Path.Combine(item.DstDirectoryName, item.SubdirectoryName, item.Name);
                for (var n = 2; File.Exists(path) || Directory.Exists(path); n++)
                    path = Path.Combine(item.DstDirectoryName, item.SubdirectoryName, $"{Path.GetFileNameWithoutExtension(item.OriginalName)} ({n}){Path.GetExtension(item.OriginalName)}");
                lock (item)
                {
                    if (item.State != FileTransferEnums.ItemState.Pending)
                        return;
                    item.FullName = path;
                    item.Name = Path.GetFileName(path);
                    item.State = FileTransferEnums.ItemState.InProgress;
                }
                _fileTransferEventsHandler?.OnFileItemEvent(item);
                using (var input = _accessor.OpenFile(source, FileMode.Open, FileAccess.Read))
                using (var output = _accessor.OpenFile(path, FileMode.CreateNew, FileAccess.Write))
                {
                    var buffer = new byte[PartSize];
                    int read;
                    while (item.State == FileTransferEnums.ItemState.InProgress && (read = input.ReadAtLeast(buffer, PartSize, false)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        item.PartsCompleted++;
                        _fileTransferEventsHandler?.OnFileItemEvent(item);
                    }
                }
                lock (item)
                {
                    if (item.State == FileTransferEnums.ItemState.Cancelled)
                    {
                        _accessor.DeleteItem(path);
                        return;
                    }
                    item.State = FileTransferEnums.ItemState.Completed;
                }
            }
            catch (Exception e)
            {
                Logger.Warn($"CoreClient: {item.OriginalName} not copied: {e.Message}");
                lock (item)
                {
                    item.State = FileTransferEnums.ItemState.Failed;
                    item.ErrorCode = e is UnauthorizedAccessException ? FileTransferEnums.ErrorCode.AccessDenied
                        : e is FileNotFoundException or DirectoryNotFoundException ? FileTransferEnums.ErrorCode.NotFound : FileTransferEnums.ErrorCode.Failed;
                    item.ErrorDescription = e.Message;
                }
            }
            _fileTransferEventsHandler?.OnFileItemEvent(item);
        }
    }
}
