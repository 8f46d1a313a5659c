using System;
using System.Collections.Generic;
using GalroLio.Common;
using GalroLio.Common.Screen;
using GalroLio.FileTransfer;
using GalroLio.Server;

namespace GalroLio.Client
{
    /// <summary>
    /// The viewer's engine for one outgoing connection (relay transport, decoding, input): the starter sets it
    /// up and starts it; it draws into its display and reports to its events handler.
    /// </summary>
    public interface ICoreClientControl
    {
        void SetConnection(OutgoingConnection outgoingConnection);
        void SetDisplayClient(IDisplay display);
        void SetEventsHandler(ICoreClientEventsHandler eventsHandler);
        void SetServerCredentials(ServerCredentials serverCredentials);
        void Start();
        void Terminate();
        IFileTransferControl GetFileTransferControl();
        void SendLocalClipboardData(RaClipboardData data);
        void SendChatText(string chatComputerName, string text);
        void SendChatTypeNotification(string chatComputerName, bool startedButStopped);
        void SendFileTransferSendRequest(FileSystemItemsRequest request);
        void SendFileTransferSendRequestError(string error);
    }

    /// <summary>
    /// What the engine reports to the session's starter, and asks of it for the display.
    /// </summary>
    public interface ICoreClientEventsHandler : IFileTransferSioOwnerEventsHandlerBase
    {
        void OnConnectionStateChanged(SioState state);
        void OnChatMessage(RaChatMessage message);
        void OnChatTypeNotification(RaChatTypeNotification typeNotification);
        void OnShowOrCloseChatRequest(ShowChatRequestEventArgs showChatRequest);
        void StartNewOutgoingConnection();
        void SetServerCredentials(ServerCredentials serverCredentials);
        List<OutgoingConnection> GetOutgoingConnections(bool activeOnly);
        void ActivateConnectionWindow(string clientId);
        void ShowOptions(Type optionsCategoryControlType, Type defaultCategoryControlType, bool overrideManagedLimitations);
        IAudioEventsHandler GetAudioEventsHandler();
    }

    /// <summary>
    /// The viewer's window as the engine drives it: pictures, cursor, connection state and the values it asks
    /// the user for.
    /// </summary>
    public interface IDisplay
    {
        void SetEventsHandler(IDisplayEventsHandler eventsHandler);
        void SetConnection(OutgoingConnection outgoingConnection);
        void RefreshConnectionState();
        bool Ready();
        void SetImage(int monitorIndex, IntPtr hBitmap);
        void SetImageSize(int monitorIndex, BitmapSizeMode bitmapSizeMode, System.Drawing.Size size);
        void SetCursor(CursorInfo cursorInfo);
        void OnIdleModeChanged(bool isIdleMode, bool isReconnectionInProgress);
        void OnCommandLineResponse(string response);
        void SetSourceConfig(bool restartRequired);
        void SetScreenState();
        void EnterPassword(EnterPassword password);
        void EnterRsaPublicKey(EnterRsaPublicKey rsaPublicKey);
        void EnterDisplayComputerName(EnterStringValue displayComputerName);
        void HandleMissingUnattendedAccessLicense(ConfirmJoinSessionMode confirmJoinSessionMode);
        void EnterUserCredentialsForUnattendedAccess(EnterUserCredentials userCredentials);
        void OnClientControlRequestRejected();
        bool OnSwitchRolesGeneralRequest();
        void OnSwitchRolesGeneralResponse(bool result);
        void OnAlienConnectionsList(List<AlienConnection> alienConnections);
        void SetAlienConnectionSoundState(string clientId, RaSoundState soundState);
        void SetAlienConnectionIsTypingInChat(string clientId, bool startedButStopped);
        void SetServerCredentials(ServerCredentials serverCredentials);
        void ShowFullScreenMessageBox(byte contextId, string text, RaMessageBoxConstants.Image image);
        void OnConnectionQualityLevelChanged(int level);
        void OnInactivityNotification(int milliseconds);
        void OnServerVideoRecorderState(bool inProgress);
    }

    /// <summary>
    /// The viewer's input and answers, to the engine.
    /// </summary>
    public interface IDisplayEventsHandler
    {
        void OnMouseEvent(int monitorIndex, List<MouseBriefInput> mouseBriefInputs);
        void OnKeyboardEvent(List<KeyboardBriefInput> keyboardBriefInputs);
        void OnFilesDropEvent(int monitorIndex, System.Drawing.Point mousePoint, string filesInfo);
        void PasswordEntered(EnterPassword password);
        void RsaPublicKeyEntered(EnterRsaPublicKey rsaPublicKey);
        void DisplayComputerNameEntered(EnterStringValue displayComputerName);
        void MissingUnattendedAccessLicenseHandled(ConfirmJoinSessionMode confirmJoinSessionMode);
        void UnattendedAccessCredentialsEntered(EnterUserCredentials userCredentials);
        void FullScreenMessageBoxCompleted(byte contextId);
        /// <summary>A command line for the remote shell of a command-line session; null cancels the running command.</summary>
        void SendCommandLineCommand(string command);
        void RetryConnection();
        bool IsRetryConnectionEnabled();
        bool IsServerShutdownInProgress();
        void SendClientControlRequest();
        void SendCtrlAltDel();
        void SendWindowsPassword(string password);
        void SendSwitchRolesGeneralRequest();
        void SendSwitchRolesGeneralResponse(bool result);
        void SendAppUpdateRequest();
        void SendInactivityCancellation();
        void ToggleSessionRecording();
        void OnConfigChangeRequest();
        string GetWebRtcConnectionStatistics();
        bool SessionRecordingInProgress { get; }
        void OnShowOrCloseChatRequest(ShowChatRequestEventArgs showChatRequest);
        void StartNewOutgoingConnection();
        List<OutgoingConnection> GetOutgoingConnections(bool activeOnly);
        void ActivateConnectionWindow(string clientId);
        void ShowOptions(Type optionsCategoryControlType, Type defaultCategoryControlType, bool overrideManagedLimitations);
    }
}
