using System;
using System.Collections.Generic;
using System.Drawing;
using GalroLio.Common;
using GalroLio.FileTransfer;

namespace GalroLio.Server
{
    /// <summary>
    /// The relay-side events of the engine.
    /// </summary>
    public interface ISioServerEventsHandlerBase
    {
        void SioServerStateChanged(SioState state, string stateError, string disconnectReason);
        void SioServerIdentityChanged(SioServerIdentity identity);
        void OnClientLogin(string clientId);
    }

    /// <summary>
    /// What the engine reports to its owner (in the service, RaServer passes it on to the app).
    /// </summary>
    public interface ICoreServerEventsHandler : ISioServerEventsHandlerBase
    {
        void ScreenStateUpdated(ScreenState screenState);
        void SetVisibleConnectionSoundState(string clientId, RaSoundState soundState);
        void IncomingConnectionsListChanged(List<IncomingConnection> activeIncomingConnections, bool forceShutdownCheck);
        void OnShowMessageRequest(string message);
        bool OnControlRequest(IncomingConnection incomingConnection, bool isManual);
        bool OnSwitchRolesGeneralRequest(IncomingConnection incomingConnection, string serverId, string rsaPublicKeyBase64);
        void OnSwitchRolesGeneralResponse(IncomingConnection incomingConnection, bool result, string serverId, string rsaPublicKeyBase64);
        string GetSwitchRolesPassword();
        void ResetClientToHostRolesSwitch();
        bool ConfirmIncomingConnection(IncomingConnection incomingConnection, out RaConnectionErrorCode connErrorCode, out string refusalMessage);
        bool ConfirmJoinSessionPinMode(IncomingConnection incomingConnection, out RaConnectionErrorCode connErrorCode, out string refusalMessage);
        void OnChatMessage(RaChatMessage message);
        void OnChatTypeNotification(RaChatTypeNotification typeNotification);
        void OnGenerateInvitationResponse(bool result, Invitation invitation, string error);
        void OnResolveInvitationResponse(bool result, InvitationDirection direction, InvitationType type, string serverId,
            RaSystemInfo serverSystemInfo, DateTime? startDate, DateTime? endDate, SioErrorCode errorCode, string errorText);
        void OnStartAsInvitationClient(Invitation invitation);
        void OnInvitationRefusal(string computerName, string refusalMessage);
        void OnClientVideoRecorderState(IncomingConnection incomingConnection, bool inProgress);
        void OnExternalNotification(ExternalNotification notification);
        void OnAppUpdateRequest();
        void OpenManagedBackup(string adminId);
        void OnFileTransferDropData(string clientId, Point mousePoint, string filesInfo);
        void OnRemoteClipboardData(RaClipboardData data);
        void SetStopScreenOperationsParameters(StopScreenOperationsParameters stopScreenOperationsParameters);
        void EnsureFileTransferEventsHandler(string clientId, IFileTransferControlBase fileTransferControl);
        IAudioEventsHandler GetAudioEventsHandler();
        void OnRestartAppRequest(int dstSessionId);
        void OnEnsureAppRequest(int dstSessionId);
        void OnUpdateSessionRequest();
    }
}
