using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using GalroLio.Common;
using GalroLio.Common.Server;
using GalroLio.CommonHelpers;
using GalroLio.DirectConnection;
using GalroLio.FileTransfer;

namespace GalroLio.Server
{
    /// <summary>
    /// The service's engine as the app sees it: a client of the service's srv-s channel (RaServer).
    /// Calls go out as the RaCommands.Srv commands; those with an answer wait for it. The service's
    /// OUT-* messages are raised as the events handler's calls; its requests (confirmations, switch
    /// of roles) are answered with what the handler returns.
    /// </summary>
    public class RaServerClient : RaNetClientLocalBase, ICoreServerControl
    {
        private const int RequestTimeoutMs = 10000;

        private readonly SyncBinaryRequests _sync;
        private ICoreServerEventsHandler _eventsHandler;
        private ScreenState _screenState;
        private readonly Dictionary<string, RemoteFileTransferControl> _fileTransfers = new Dictionary<string, RemoteFileTransferControl>();
        private RemoteSoundItem _soundItem;

        public RaServerClient() : base(new RaChannelConnectionIdentity(RaChannelConnectionType.ServiceInternal, null), nameof(RaServerClient))
        {
            _sync = new SyncBinaryRequests(ClsName, (command, data, request) => SendNetCommand(command, data));
        }

        public bool IsExternal => true;
        public int ActiveSessionId { get; private set; }
        public bool OnSecureScreen => _screenState == ScreenState.Secure;

        public void SetEventsHandler(ICoreServerEventsHandler eventsHandler) => _eventsHandler = eventsHandler;

        /// <summary>
        /// Connects to srv-s (on Windows to the port that srv-m gives) when not connected.
        /// </summary>
        private bool Connect()
        {
            if (NetConnected)
                return true;
            var port = OperatingSystem.IsWindows()
                ? new ByteArrayExtractor(RaServiceClient.Instance.ExecuteRequest("GetRaSrvPort")).GetInt()
                : 0;
            return NetConnect(Path.Combine(RaFolders.ServicePath(), "srv-s"), port);
        }

        private bool Send(string command, Action<ByteArrayBuilder> args = null)
        {
            var builder = new ByteArrayBuilder();
            args?.Invoke(builder);
            return Connect() && SendNetCommand(command, builder.Data());
        }

        /// <summary>
        /// A command whose first argument is the reply's name; the reply's data.
        /// </summary>
        private ByteArrayExtractor Request(string command, Action<ByteArrayBuilder> args = null)
        {
            if (!Connect())
                throw new SyncBinaryRequestException($"{ClsName}: {command}: the service's channel is not open");
            var id = SyncBinaryRequest.GetNewId();
            var builder = new ByteArrayBuilder();
            builder.AppendString(id, typeof(byte));
            args?.Invoke(builder);
            return new ByteArrayExtractor(_sync.ExecuteRequest(command, id, builder.Data(), RequestTimeoutMs));
        }

        public bool Start(int sessionId)
        {
            ActiveSessionId = sessionId;
            return Send(RaCommands.Srv.Start, b => b.AppendInt(sessionId));
        }

        public bool Attach(int sessionId)
        {
            ActiveSessionId = sessionId;
            return Send(RaCommands.Srv.Attach, b => b.AppendInt(sessionId));
        }

        /// <summary>
        /// The service decides on its engine when the app leaves: the channel is closed.
        /// </summary>
        public void StopSessionProcessing(int sessionId) => NetDisconnect();

        public void Terminate(bool restartContext)
        {
            NetDisconnect();
            _sync.Cancel();
        }

        public WindowInfoBase SelectedWindow
        {
            get => WindowInfoBase.FromString(Request(RaCommands.Srv.GetSelectedWindow).GetString(typeof(int)));
            set => Send(RaCommands.Srv.SetSelectedWindow, b => b.AppendString(value?.ToString(), typeof(short)));
        }

        public SioState GetServerState() => GetServerState(out _, out _);

        public SioState GetServerState(out string stateError, out string disconnectReason)
        {
            var reply = Request(RaCommands.Srv.GetServerState);
            var state = (SioState)reply.GetInt();
            stateError = reply.GetString(typeof(int));
            disconnectReason = reply.GetString(typeof(int));
            return state;
        }

        public SioServerIdentity GetServerIdentity() =>
            SioServerIdentity.FromString(Request(RaCommands.Srv.GetServerIdentity).GetString(typeof(int)));

        public int GetActiveIncomingConnectionsCount() => Request(RaCommands.Srv.GetActiveIncomingConnectionsCount).GetInt();

        public List<IncomingConnection> GetActiveIncomingConnections() => ReadConnections(Request(RaCommands.Srv.GetActiveIncomingConnections));

        private static List<IncomingConnection> ReadConnections(ByteArrayExtractor extractor)
        {
            var count = extractor.GetInt();
            var list = new List<IncomingConnection>(count);
            for (var i = 0; i < count; i++)
                list.Add(IncomingConnection.FromString(extractor.GetString(typeof(int))));
            return list;
        }

        public void DisconnectAllClients(RaClientDisconnectReasonCode reasonCode) =>
            Send(RaCommands.Srv.DisconnectAllClients, b => b.AppendInt((int)reasonCode));

        public void DisconnectClient(string clientId, RaClientDisconnectReasonCode reasonCode) =>
            Send(RaCommands.Srv.DisconnectClient, b =>
            {
                b.AppendString(clientId, typeof(byte));
                b.AppendInt((int)reasonCode);
            });

        public void ToggleClientControlEnabled(string clientId) =>
            Send(RaCommands.Srv.ToggleClientControlEnabled, b => b.AppendString(clientId, typeof(byte)));

        public void SendConnectionRating(string clientId, int rating) =>
            Send(RaCommands.Srv.SendConnectionRating, b =>
            {
                b.AppendString(clientId, typeof(byte));
                b.AppendInt(rating);
            });

        public void SendClientAudioParameters(string clientId, RaAudioParameters parameters) =>
            Send(RaCommands.Srv.SendClientAudioParameters, b =>
            {
                b.AppendString(clientId, typeof(byte));
                b.AppendString(parameters?.ToString(), typeof(short));
            });

        public void SendSwitchRolesGeneralRequest(string clientId) =>
            Send(RaCommands.Srv.SendSwitchRolesGeneralRequest, b => b.AppendString(clientId, typeof(byte)));

        public void SendSwitchRolesGeneralResponse(string clientId, bool result) =>
            Send(RaCommands.Srv.SendSwitchRolesGeneralResponse, b =>
            {
                b.AppendString(clientId, typeof(byte));
                b.AppendBool(result);
            });

        public void SendChatText(string text) => Send(RaCommands.Srv.SendChatText, b => b.AppendString(text, typeof(int)));

        public void SendChatTypeNotification(bool typing) => Send(RaCommands.Srv.SendChatTypeNotification, b => b.AppendBool(typing));

        public ScreenConfig GetScreenConfig() => ScreenConfig.FromString(Request(RaCommands.Srv.GetScreenConfig).GetString(typeof(int)));

        public void SetScreenConfig(ScreenConfig screenConfig, bool apply, bool save) =>
            Send(RaCommands.Srv.SetScreenConfig, b =>
            {
                b.AppendString(screenConfig.ToString(), typeof(int));
                b.AppendBool(apply);
                b.AppendBool(save);
            });

        public void GenerateInvitation(InvitationType type, InvitationDirection direction, RaInvitationLifetime lifetime) =>
            Send(RaCommands.Srv.GenerateInvitation, b =>
            {
                b.AppendByte((byte)type);
                b.AppendByte((byte)direction);
                b.AppendString(lifetime?.ToString(), typeof(short));
            });

        public void RevertInvitation(Invitation invitation) =>
            Send(RaCommands.Srv.RevertInvitation, b => b.AppendString(invitation.ToString(), typeof(short)));

        public void ResolveInvitation(string invitationId) =>
            Send(RaCommands.Srv.ResolveInvitation, b => b.AppendString(invitationId, typeof(byte)));

        public void DeleteInvitation(Invitation invitation) =>
            Send(RaCommands.Srv.DeleteInvitation, b => b.AppendString(invitation.ToString(), typeof(short)));

        public void SendInvitationRefusal(string clientId, string refusalMessage) =>
            Send(RaCommands.Srv.SendInvitationRefusal, b =>
            {
                b.AppendString(clientId, typeof(byte));
                b.AppendString(refusalMessage, typeof(int));
            });

        public void ResetPassword() => Send(RaCommands.Srv.ResetPassword);

        /// <summary>
        /// The service's engine takes its id and key from the settings, which the service reloads
        /// when the app saves them; srv-s has no command for them.
        /// </summary>
        public void ChangeId() => RaConfig.Instance.ServerConfig.GenerateNewId();

        public void GenerateStandaloneRsaParameters()
        {
            RaConfig.Instance.ServerConfig.GetRsaPublicKeyBase64(true);
            RaConfig.Instance.Save();
        }

        /// <summary>
        /// The service applies the saved settings itself.
        /// </summary>
        public void ApplyConfigChangesOnTheFly()
        {
        }

        /// <summary>
        /// The service's engine takes the session's clipboard through the session helper (Sd), not
        /// from the app; srv-s has no command for it.
        /// </summary>
        public void SendLocalClipboardData(RaClipboardData data)
        {
        }

        public void SendFileTransferSendRequest(string clientId, string folderPath) =>
            Send(RaCommands.Srv.SendFileTransferSendRequest, b =>
            {
                b.AppendString(clientId, typeof(byte));
                b.AppendString(folderPath, typeof(int));
            });

        public void ToggleSessionRecording() => Request(RaCommands.Srv.ToggleSessionRecording);

        public bool SessionRecordingInProgress() => Request(RaCommands.Srv.IsSessionRecordingInProgress).GetBool();

        protected override void OnNetDisconnected()
        {
            _sync.Cancel();
            // As the engine reports it when it stops: the app reconnects or shows the server offline.
            _eventsHandler?.SioServerStateChanged(SioState.Offline, null, null);
        }

        protected override void OnNetCommand(object sender, NetCommandEventArgs e)
        {
            var command = e.NetCommand.BinaryCommand.Command;
            var data = e.NetCommand.BinaryCommand.Data;
            if (SyncBinaryRequest.ParseId(command))
            {
                _sync.OnResponse(command, data);
                return;
            }
            var handler = _eventsHandler;
            if (handler == null)
                return;
            var x = new ByteArrayExtractor(data);
            switch (command)
            {
                case "OUT-SRV-STATE-CHG":
                    handler.SioServerStateChanged((SioState)x.GetInt(), x.GetString(typeof(int)), x.GetString(typeof(int)));
                    break;
                case "OUT-SRV-ID-CHG":
                    handler.SioServerIdentityChanged(SioServerIdentity.FromString(x.GetString(typeof(int))));
                    break;
                case "OUT-ON-CL-LOGIN":
                    handler.OnClientLogin(x.GetString(typeof(byte)));
                    break;
                case "OUT-CONN-LST-CHG":
                    handler.IncomingConnectionsListChanged(ReadConnections(x), x.GetBool());
                    break;
                case "OUT-SHOW-MSG":
                    handler.OnShowMessageRequest(x.GetString(typeof(int)));
                    break;
                case "OUT-SW-ROLES-RESP":
                    handler.OnSwitchRolesGeneralResponse(IncomingConnection.FromString(x.GetString(typeof(int))), x.GetBool(),
                        x.GetString(typeof(byte)), x.GetString(typeof(int)));
                    break;
                case "OUT-SW-ROLES-CH-RST":
                    handler.ResetClientToHostRolesSwitch();
                    break;
                case "OUT-CHT-MSG":
                    handler.OnChatMessage(RaChatMessage.FromString(x.GetString(typeof(int))));
                    break;
                case "OUT-CHT-T-NTF":
                    handler.OnChatTypeNotification(RaChatTypeNotification.FromString(x.GetString(typeof(int))));
                    break;
                case "OUT-GEN-INV-RESP":
                    handler.OnGenerateInvitationResponse(x.GetBool(), Invitation.FromString(x.GetString(typeof(short))), x.GetString(typeof(int)));
                    break;
                case "OUT-RSLV-INV-RESP":
                {
                    var result = x.GetBool();
                    var direction = (InvitationDirection)x.GetByte();
                    var type = (InvitationType)x.GetByte();
                    var serverId = x.GetString(typeof(byte));
                    var systemInfo = RaSystemInfo.FromString(x.GetString(typeof(int)));
                    var start = x.GetLong();
                    var end = x.GetLong();
                    handler.OnResolveInvitationResponse(result, direction, type, serverId, systemInfo,
                        start == 0 ? null : new DateTime(start), end == 0 ? null : new DateTime(end),
                        (SioErrorCode)x.GetInt(), x.GetString(typeof(int)));
                    break;
                }
                case "OUT-INV-CLI-START":
                    handler.OnStartAsInvitationClient(Invitation.FromString(x.GetString(typeof(short))));
                    break;
                case "OUT-INV-RFSL":
                    handler.OnInvitationRefusal(x.GetString(typeof(short)), x.GetString(typeof(int)));
                    break;
                case "OUT-CL-REC-STATE":
                    handler.OnClientVideoRecorderState(IncomingConnection.FromString(x.GetString(typeof(int))), x.GetBool());
                    break;
                case "OUT-EXT-NTF":
                    handler.OnExternalNotification(ExternalNotification.FromString(x.GetString(typeof(int))));
                    break;
                case "OUT-APP-UPD":
                    handler.OnAppUpdateRequest();
                    break;
                case "OUT-OPEN-MBACKUP":
                    handler.OpenManagedBackup(x.GetString(typeof(short)));
                    break;
                case "OUT-FT-DROP-DATA":
                    handler.OnFileTransferDropData(x.GetString(typeof(byte)), new Point(x.GetInt(), x.GetInt()), x.GetString(typeof(int)));
                    break;
                case "OUT-CLIP-DATA":
                    handler.OnRemoteClipboardData(RaClipboardData.FromBinary(data));
                    break;
                case "OUT-STOP-P":
                    handler.SetStopScreenOperationsParameters(StopScreenOperationsParameters.FromString(x.GetString(typeof(short))));
                    break;
                case "OUT-SCR-STATE-UPD":
                    _screenState = (ScreenState)x.GetByte();
                    handler.ScreenStateUpdated(_screenState);
                    break;
                case "OUT-CONN-SND-STATE":
                    handler.SetVisibleConnectionSoundState(x.GetString(typeof(byte)), (RaSoundState)x.GetByte());
                    break;
                case "OUT-FT-F-EVENT":
                    OnFileItemEvent(handler, x.GetString(typeof(byte)), TransferTaskInfo.FromString(x.GetString(typeof(int))),
                        TransferFileItemInfo.FromString(x.GetString(typeof(int))));
                    break;
                case "OUT-SND-ADD":
                    _soundItem = new RemoteSoundItem(x.GetString(typeof(byte)));
                    handler.GetAudioEventsHandler()?.AddSoundItem(_soundItem);
                    break;
                case "OUT-SND-RM":
                    _soundItem = null;
                    handler.GetAudioEventsHandler()?.RemoveSoundItem(x.GetString(typeof(byte)));
                    break;
                case "OUT-SND-FWD":
                    handler.GetAudioEventsHandler()?.SetForwardedSoundOutEnabled(x.GetBool());
                    break;
                case "OUT-SND-DATA":
                    _soundItem?.OnData(SoundItemDataEventArgs.BinaryParse(data));
                    break;
                case "OUT-SND-DISCONN":
                    _soundItem?.OnDisconnect();
                    break;
                case "OUT-CTRL-REQ":
                case "OUT-SW-ROLES-REQ":
                case "OUT-GET-SW-ROLES-PWD":
                case "OUT-CNF-CONN":
                case "OUT-CNF-JOIN-PIN":
                    // The handler may wait for the user: answered off the channel's reader.
                    Task.Run(() => Answer(handler, command, data));
                    break;
            }
        }

        /// <summary>
        /// A request of the service: its data starts with the id its answer goes back under.
        /// </summary>
        private void Answer(ICoreServerEventsHandler handler, string command, byte[] data)
        {
            try
            {
                var x = new ByteArrayExtractor(data);
                var id = x.GetString(typeof(byte));
                var answer = new ByteArrayBuilder();
                switch (command)
                {
                    case "OUT-CTRL-REQ":
                        answer.AppendBool(handler.OnControlRequest(IncomingConnection.FromString(x.GetString(typeof(int))), x.GetBool()));
                        break;
                    case "OUT-SW-ROLES-REQ":
                        answer.AppendBool(handler.OnSwitchRolesGeneralRequest(IncomingConnection.FromString(x.GetString(typeof(int))),
                            x.GetString(typeof(byte)), x.GetString(typeof(int))));
                        break;
                    case "OUT-GET-SW-ROLES-PWD":
                        answer.AppendString(handler.GetSwitchRolesPassword(), typeof(byte));
                        break;
                    default:
                    {
                        // The connection, then the server's password, which the engine has already checked.
                        var connection = IncomingConnection.FromString(x.GetString(typeof(int)));
                        RaConnectionErrorCode errorCode;
                        string refusalMessage;
                        var result = command == "OUT-CNF-CONN"
                            ? handler.ConfirmIncomingConnection(connection, out errorCode, out refusalMessage)
                            : handler.ConfirmJoinSessionPinMode(connection, out errorCode, out refusalMessage);
                        answer.AppendBool(result);
                        answer.AppendInt((int)errorCode);
                        answer.AppendString(refusalMessage, typeof(int));
                        answer.AppendBool(connection.ControlEnabled);
                        break;
                    }
                }
                SendNetCommand(id, answer.Data());
            }
            catch (Exception ex)
            {
                Log.AppLog.Instance.Error("RA_SRV_CLIENT", $"{ClsName}.Answer({command})", ex);
            }
        }

        /// <summary>
        /// A client's file transfer in the service's engine: its events go to the handler that the
        /// app sets on the first one, a cancel goes back over srv-s.
        /// </summary>
        private void OnFileItemEvent(ICoreServerEventsHandler handler, string clientId, TransferTaskInfo task, TransferFileItemInfo item)
        {
            RemoteFileTransferControl control;
            lock (_fileTransfers)
            {
                if (!_fileTransfers.TryGetValue(clientId, out control))
                    _fileTransfers.Add(clientId, control = new RemoteFileTransferControl(this, clientId));
            }
            handler.EnsureFileTransferEventsHandler(clientId, control);
            (control.EventsHandler as IFileTransferCoreOwnerEventsHandler)?.OnFileItemEventLite(task, item);
        }

        private class RemoteFileTransferControl : IFileTransferControlBase
        {
            private readonly RaServerClient _owner;
            private readonly string _clientId;

            public RemoteFileTransferControl(RaServerClient owner, string clientId)
            {
                _owner = owner;
                _clientId = clientId;
            }

            public IFileTransferEventsHandler EventsHandler { get; private set; }

            public void SetEventsHandler(IFileTransferEventsHandler eventsHandler) => EventsHandler = eventsHandler;

            public void CancelFileTransfer(object dialogValue, List<Guid> fileIds) =>
                _owner.Send(RaCommands.Srv.FileTransferCancel, b =>
                {
                    b.AppendString(_clientId, typeof(byte));
                    b.AppendString(dialogValue?.ToString().ToLowerInvariant() ?? string.Empty, typeof(byte));
                    b.AppendInt(fileIds?.Count ?? 0);
                    foreach (var id in fileIds ?? new List<Guid>())
                        b.AppendString(id.ToString(), typeof(byte));
                });
        }

        /// <summary>
        /// A sound stream of the service's engine: its data arrives over srv-s; srv-s carries nothing
        /// back to it.
        /// </summary>
        private class RemoteSoundItem : ISoundItem
        {
            public RemoteSoundItem(string key)
            {
                Key = key;
            }

            public string Key { get; }
            public event SoundItemDataEventHandler IncomingSoundDataEventHandler;
            public event EventHandler SoundDisconnectEventHandler;

            public void OnData(SoundItemDataEventArgs data) => IncomingSoundDataEventHandler?.Invoke(this, data);
            public void OnDisconnect() => SoundDisconnectEventHandler?.Invoke(this, EventArgs.Empty);

            public void UpdateExternalAudioParameters(RaAudioParameters parameters)
            {
            }

            public void Connect()
            {
            }

            public void Disconnect()
            {
            }

            public void SendData(SoundItemDataEventArgs data)
            {
            }
        }
    }
}
