using System.Collections.Generic;
using GalroLio.Common;

namespace GalroLio.Server
{
    /// <summary>
    /// The remote-desktop engine as the service (RaServer) and the app drive it: start and stop in a
    /// session, the relay state and identity, incoming connections, invitations, chat, screen and
    /// recording. CoreServerFactory gives the app the engine in its own process or, with the service
    /// running, a client of the service's engine (IsExternal).
    /// </summary>
    public interface ICoreServerControl
    {
        bool IsExternal { get; }
        void SetEventsHandler(ICoreServerEventsHandler eventsHandler);
        bool Start(int sessionId);
        bool Attach(int sessionId);
        void StopSessionProcessing(int sessionId);
        void Terminate(bool restartContext);

        int ActiveSessionId { get; }
        bool OnSecureScreen { get; }
        WindowInfoBase SelectedWindow { get; set; }

        SioState GetServerState();
        SioState GetServerState(out string stateError, out string disconnectReason);
        SioServerIdentity GetServerIdentity();
        int GetActiveIncomingConnectionsCount();
        List<IncomingConnection> GetActiveIncomingConnections();

        void DisconnectAllClients(RaClientDisconnectReasonCode reasonCode);
        void DisconnectClient(string clientId, RaClientDisconnectReasonCode reasonCode);
        void ToggleClientControlEnabled(string clientId);
        void SendConnectionRating(string clientId, int rating);
        void SendClientAudioParameters(string clientId, RaAudioParameters parameters);
        void SendSwitchRolesGeneralRequest(string clientId);
        void SendSwitchRolesGeneralResponse(string clientId, bool result);

        void SendChatText(string text);
        void SendChatTypeNotification(bool typing);

        ScreenConfig GetScreenConfig();
        void SetScreenConfig(ScreenConfig screenConfig, bool apply, bool save);

        void GenerateInvitation(InvitationType type, InvitationDirection direction, RaInvitationLifetime lifetime);
        void RevertInvitation(Invitation invitation);
        void ResolveInvitation(string invitationId);
        void DeleteInvitation(Invitation invitation);
        void SendInvitationRefusal(string clientId, string refusalMessage);
        void ResetPassword();
        void ChangeId();
        void GenerateStandaloneRsaParameters();
        void ApplyConfigChangesOnTheFly();
        void SendLocalClipboardData(RaClipboardData data);

        void SendFileTransferSendRequest(string clientId, string folderPath);
        void ToggleSessionRecording();
        bool SessionRecordingInProgress();
    }
}
