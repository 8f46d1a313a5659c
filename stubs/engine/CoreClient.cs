// Stand-in for the viewer's remote-desktop engine (relay transport to the server, screen decoding, input
// injection, file transfer, chat and clipboard channels), which the first commit doesn't hold and no package
// provides. It takes a start, reports its state changes to its events handler and to the display, and
// serves no remote screen: with no engine the connection ends at once with that reason. What the display
// asks of the session (new connection, options, window) goes to the events handler as the engine would
// pass it.
using System;
using System.Collections.Generic;
using GalroLio.Common;
using GalroLio.Common.Screen;
using GalroLio.FileTransfer;
using GalroLio.Log;
using GalroLio.Server;

namespace GalroLio.Client
{
    public class CoreClient : ICoreClientControl, IDisplayEventsHandler, IFileTransferControl
    {
        private const string NoEngine = "the remote-desktop engine is not present";

        private OutgoingConnection _connection;
        private IDisplay _display;
        private ICoreClientEventsHandler _eventsHandler;
        private IFileTransferEventsHandler _fileTransferEventsHandler;
        private ServerCredentials _serverCredentials;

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
            SetState(SioState.Connecting, null);
            SetState(SioState.Disconnected, NoEngine);
        }

        public void Terminate()
        {
            if (_connection != null && _connection.State != SioState.Disconnected)
                SetState(SioState.Disconnected, null);
        }

        private void SetState(SioState state, string disconnectReason)
        {
            _connection.PreviousState = _connection.State;
            _connection.State = state;
            if (disconnectReason != null)
                _connection.DisconnectReason = disconnectReason;
            Logger.Notice($"CoreClient: {_connection.PreviousState} -> {state} {disconnectReason}");
            _display?.RefreshConnectionState();
            _eventsHandler?.OnConnectionStateChanged(state);
        }

        private void NotSent(string what) => Logger.Warn($"CoreClient: {what} not sent, {NoEngine}");

        public IFileTransferControl GetFileTransferControl() => this;
        public void SendLocalClipboardData(RaClipboardData data) => NotSent("clipboard");
        public void SendChatText(string chatComputerName, string text) => NotSent("chat text");
        public void SendChatTypeNotification(string chatComputerName, bool startedButStopped) => NotSent("chat typing");

        public void SendFileTransferSendRequest(FileSystemItemsRequest request) =>
            _eventsHandler?.OnFileTransferSendRequestError(_connection.ClientId, NoEngine);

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
        public bool IsRetryConnectionEnabled() => _connection?.State == SioState.Disconnected;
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

        // IFileTransferControl: no remote side to list or send to.
        public bool InProgress => false;
        public bool SendInProgress => false;
        public int SendProgress => 0;
        public ulong ActiveSendDataLength => 0;
        public bool ReceiveInProgress => false;
        public int ReceiveProgress => 0;
        public ulong ActiveReceiveDataLength => 0;
        public void SetEventsHandler(IFileTransferEventsHandler eventsHandler) => _fileTransferEventsHandler = eventsHandler;
        public void CancelFileTransfer(object dialogValue, List<Guid> fileIds) { }

        public void ListDirectory(ListDirectoryRequest request) =>
            _fileTransferEventsHandler?.OnDirectoryList(request.DirectoryName, request.KnownFolderId, FileTransferEnums.ErrorCode.Failed, NoEngine, null);

        public void SendByRequest(FileSystemItemsRequest request, out string error) => error = NoEngine;
    }
}
