// Stand-in for the remote-desktop engine (screen capture, codecs, input, WebRTC transport, relay
// registration of the session server): it is the product's native engine, which no package provides and
// which can't run here (no remote viewer or relay session to serve). It keeps the state the service (or
// the app, without the service) asks for and reports its changes to the events handler, so that the
// service's srv-s channel (RaServer) and the app's main window run. Started, it goes on from its own
// thread to Connected, the state that the service awaits once the engine is registered on the relay,
// and then reports the identity it is registered under, which the app shows (it holds no relay
// connection of its own: Disconnected before its start and after its end), and drives the session
// helper (Sd) of the session it starts with the engine's commands over the helper's channel that
// SdFiles keeps: the screen config (IN-DISP-CFG-REQ, IN-S-CFG), IN-S-START, and IN-S-STOP when the
// session ends. It hands out invitation and meeting ids, resolves those that this machine's settings
// keep to this machine, and serves no remote session.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using GalroLio.Common;
using GalroLio.Common.Sd;
using GalroLio.CommonHelpers;
using GalroLio.Log;

namespace GalroLio.Server
{
    public class CoreServer : ICoreServerControl
    {
        private const string LogSource = "RA_CORE";
        private const string NoEngine = "the remote-desktop engine is not present";

        private readonly object _lock = new object();
        private ICoreServerEventsHandler _eventsHandler;
        private SioState _state = SioState.Disconnected;
        private SioServerIdentity _identity;
        private int _sessionHelperProcessId;
        private ScreenConfig _screenConfig = new ScreenConfig();
        private readonly ConcurrentDictionary<string, InvitationDirection> _invitationDirections = new ConcurrentDictionary<string, InvitationDirection>();

        public bool IsExternal => false;
        public int ActiveSessionId { get; private set; }
        public bool OnSecureScreen => false;
        public WindowInfoBase SelectedWindow { get; set; }

        public void SetEventsHandler(ICoreServerEventsHandler eventsHandler) => _eventsHandler = eventsHandler;

        /// <summary>
        /// Starts for the session: the server identity is the configured id with a new password, and
        /// the state goes to Connecting, then from the registering thread on.
        /// </summary>
        public bool Start(int sessionId)
        {
            ActiveSessionId = sessionId;
            var identity = new SioServerIdentity
            {
                Credentials = new ServerCredentials { Id = RaConfig.Instance.ServerConfig.Id, Password = NewPassword() },
                RsaPublicKeyBase64 = RaConfig.Instance.ServerConfig.GetRsaPublicKeyBase64(false)
            };
            lock (_lock)
            {
                _identity = identity;
            }
            SetState(SioState.Connecting);
            new Thread(() => Register(identity, sessionId)) { IsBackground = true, Name = "CoreServer.Register" }.Start();
            return true;
        }

        /// <summary>
        /// Registered (unless stopped or started again meanwhile), the identity it is registered under is
        /// reported (the app shows it), and the session's helper starts the session: the helper's
        /// display config as the session's screen config, then the start.
        /// </summary>
        private void Register(SioServerIdentity identity, int sessionId)
        {
            lock (_lock)
            {
                if (_identity != identity)
                    return;
            }
            SetState(SioState.Connected);
            _eventsHandler?.SioServerIdentityChanged(identity);

            var helper = SdFiles.Instance.GetSessionsData().FirstOrDefault(item => item.SessionId == sessionId);
            var displayConfig = helper == null ? null : SdFiles.Instance.Request(helper.ProcessId, "IN-DISP-CFG-REQ");
            if (displayConfig == null)
            {
                AppLog.Instance.Notice(LogSource, $"CoreServer.Register: no session helper answers in session {sessionId}");
                return;
            }
            var config = new ByteArrayBuilder();
            config.AppendString(new SdSessionParameters { SelectedWindow = SelectedWindow }.ToString(), typeof(short));
            config.AppendBool(false); // not a restart of the session
            config.AppendBool(false); // no reset
            config.AppendString(new ByteArrayExtractor(displayConfig).GetString(typeof(int)), typeof(int));
            if (SdFiles.Instance.Send(helper.ProcessId, "IN-S-CFG", config.Data()) && SdFiles.Instance.Send(helper.ProcessId, "IN-S-START"))
            {
                lock (_lock)
                {
                    _sessionHelperProcessId = helper.ProcessId;
                }
                AppLog.Instance.Notice(LogSource, $"CoreServer.Register: session {sessionId} started in its helper {helper.ProcessId}");
            }
        }

        /// <summary>
        /// The session ends in its helper (restartContext: it starts again).
        /// </summary>
        private void StopSession(bool restartContext)
        {
            int processId;
            lock (_lock)
            {
                processId = _sessionHelperProcessId;
                _sessionHelperProcessId = 0;
            }
            if (processId == 0)
                return;
            var data = new ByteArrayBuilder();
            data.AppendBool(restartContext);
            data.AppendBool(false); // the monitors' resolutions were not changed
            SdFiles.Instance.Send(processId, "IN-S-STOP", data.Data());
        }

        public bool Attach(int sessionId)
        {
            ActiveSessionId = sessionId;
            return true;
        }

        public void StopSessionProcessing(int sessionId)
        {
            if (ActiveSessionId != sessionId)
                return;
            StopSession(false);
            ActiveSessionId = 0;
        }

        /// <summary>
        /// Off the relay: the session ends, no identity until the next start.
        /// </summary>
        public void Terminate(bool restartContext)
        {
            StopSession(restartContext);
            ActiveSessionId = 0;
            lock (_lock)
            {
                _identity = null;
            }
            SetState(SioState.Disconnected);
        }

        public SioState GetServerState() => GetServerState(out _, out _);

        public SioState GetServerState(out string stateError, out string disconnectReason)
        {
            stateError = null;
            disconnectReason = null;
            lock (_lock)
            {
                return _state;
            }
        }

        public SioServerIdentity GetServerIdentity()
        {
            lock (_lock)
            {
                return _identity;
            }
        }

        public int GetActiveIncomingConnectionsCount() => 0;

        public List<IncomingConnection> GetActiveIncomingConnections() => new List<IncomingConnection>();

        public void DisconnectAllClients(RaClientDisconnectReasonCode reasonCode) => Log($"DisconnectAllClients({reasonCode})");
        public void DisconnectClient(string clientId, RaClientDisconnectReasonCode reasonCode) => Log($"DisconnectClient({clientId}, {reasonCode})");
        public void ToggleClientControlEnabled(string clientId) => Log($"ToggleClientControlEnabled({clientId})");
        public void SendConnectionRating(string clientId, int rating) => Log($"SendConnectionRating({clientId}, {rating})");
        public void SendClientAudioParameters(string clientId, RaAudioParameters parameters) => Log($"SendClientAudioParameters({clientId})");
        public void SendSwitchRolesGeneralRequest(string clientId) => Log($"SendSwitchRolesGeneralRequest({clientId})");
        public void SendSwitchRolesGeneralResponse(string clientId, bool result) => Log($"SendSwitchRolesGeneralResponse({clientId}, {result})");
        public void SendChatText(string text) => Log("SendChatText");
        public void SendChatTypeNotification(bool typing) => Log($"SendChatTypeNotification({typing})");

        public ScreenConfig GetScreenConfig() => _screenConfig;
        public void SetScreenConfig(ScreenConfig screenConfig, bool apply, bool save) => _screenConfig = screenConfig;

        /// <summary>
        /// A new id for the invitation, valid over its lifetime from its start (a perpetual meeting's
        /// has no end and is a meeting); the relay's registration of it is the engine's.
        /// </summary>
        public void GenerateInvitation(InvitationType type, InvitationDirection direction, RaInvitationLifetime lifetime)
        {
            var perpetual = type == InvitationType.MeetingPerpetual;
            var isMeeting = perpetual || type == InvitationType.Meeting;
            var start = DateTime.Now.AddMinutes(lifetime?.StartInterval.TotalMinutes ?? 0);
            var invitation = new Invitation(perpetual ? InvitationType.Meeting : type, isMeeting ? NewMeetingId() : NewInvitationId())
            {
                StartDate = start,
                EndDate = perpetual || lifetime == null || lifetime.LifetimeInterval.Value <= 0 ? null : start.AddMinutes(lifetime.LifetimeInterval.TotalMinutes)
            };
            _invitationDirections[invitation.Id] = direction;
            _eventsHandler?.OnGenerateInvitationResponse(true, invitation, null);
        }

        public void RevertInvitation(Invitation invitation) => Log("RevertInvitation");

        /// <summary>
        /// An id that this machine handed out (kept in its settings) resolves to this machine, which the
        /// client stand-in connects to, with the direction it was generated with here (the settings keep
        /// none); any other id is not resolved (that needs the relay).
        /// </summary>
        public void ResolveInvitation(string invitationId)
        {
            var id = Invitation.ExtractIdFromLink(invitationId);
            var item = RaConfig.Instance.ServerConfig.LastInvitationsList.GetItem(new Invitation(InvitationType.Normal, id));
            if (item == null)
                _eventsHandler?.OnResolveInvitationResponse(false, InvitationDirection.NotApplicable, InvitationType.Normal, null, null, null, null, SioErrorCode.UNKNOWN, NoEngine);
            else
                _eventsHandler?.OnResolveInvitationResponse(true, _invitationDirections.GetValueOrDefault(id), item.Type, RaConfig.Instance.ServerConfig.Id,
                    new RaSystemInfo(true), item.StartDate, item.EndDate, SioErrorCode.UNKNOWN, null);
        }

        public void DeleteInvitation(Invitation invitation) => Log("DeleteInvitation");
        public void SendInvitationRefusal(string clientId, string refusalMessage) => Log($"SendInvitationRefusal({clientId})");

        public void ResetPassword() => ChangeIdentity(identity => identity.Credentials.Password = NewPassword());

        /// <summary>
        /// A new id in the settings (the caller saves them) and in the identity.
        /// </summary>
        public void ChangeId()
        {
            RaConfig.Instance.ServerConfig.GenerateNewId();
            ChangeIdentity(identity => identity.Credentials.Id = RaConfig.Instance.ServerConfig.Id);
        }

        public void GenerateStandaloneRsaParameters()
        {
            var key = RaConfig.Instance.ServerConfig.GetRsaPublicKeyBase64(true);
            RaConfig.Instance.Save();
            ChangeIdentity(identity => identity.RsaPublicKeyBase64 = key);
        }

        public void ApplyConfigChangesOnTheFly() => Log("ApplyConfigChangesOnTheFly");
        public void SendLocalClipboardData(RaClipboardData data) => Log("SendLocalClipboardData");

        private void ChangeIdentity(Action<SioServerIdentity> change)
        {
            SioServerIdentity identity;
            lock (_lock)
            {
                identity = _identity;
                if (identity == null)
                    return;
                change(identity);
            }
            _eventsHandler?.SioServerIdentityChanged(identity);
        }

        public void SendFileTransferSendRequest(string clientId, string folderPath) => Log($"SendFileTransferSendRequest({clientId})");
        public void ToggleSessionRecording() => Log("ToggleSessionRecording");
        public bool SessionRecordingInProgress() => false;

        private void SetState(SioState state)
        {
            lock (_lock)
            {
                if (_state == state)
                    return;
                _state = state;
            }
            _eventsHandler?.SioServerStateChanged(state, null, null);
        }

        private static string NewInvitationId() =>
            new string(Enumerable.Range(0, Invitation.InvitationIdLength)
                .Select(_ => Invitation.InvitationIdChars[RandomNumberGenerator.GetInt32(Invitation.InvitationIdChars.Length)]).ToArray());

        private static string NewMeetingId() =>
            RandomNumberGenerator.GetInt32(100_000, 1_000_000).ToString() + RandomNumberGenerator.GetInt32(1000, 10000).ToString();

        private static string NewPassword() => RandomNumberGenerator.GetInt32(100000, 1000000).ToString();

        private static void Log(string text) => AppLog.Instance.Notice(LogSource, $"CoreServer.{text}: {NoEngine}");
    }
}
