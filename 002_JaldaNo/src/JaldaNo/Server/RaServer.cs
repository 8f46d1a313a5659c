using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.WinApi;
using GalroLio.Common;
using GalroLio.Common.Server;
using GalroLio.DirectConnection;
using GalroLio.FileTransfer;
using GalroLio.Server;
using JaldaNo.Server;

namespace JaldaNo.Server
{
    // This class handles service commands and sends event notifications
    // to UA application instance.
    public class RaServer : RaNetServerLocalBase, ICoreServerEventsHandler, ISioServerEventsHandlerBase
    {
        private enum StartAppMode
        {
            Restart,
            EnsureStart
        }

        private readonly Object _heartBeatLocker = new Object();
        private readonly Object _appStartLocker = new Object();
        private readonly SyncBinaryRequests _sync;
        public IServerUaEventsHandler UaEventsHandler;

        private readonly Dictionary<string, ServerFileTransferEventsHandler> _fileTransferEventHandlers =
            new Dictionary<string, ServerFileTransferEventsHandler>();

        private static RaServer _instance;

        private bool _isStartingWithoutApp;
        private ServerRegistrationController _registrationController;
        private bool _coreServerStarted;
        private volatile bool _appStartInProgress;
        public bool AppForcedCloseInProgress;
        private Timer _heartBeatTimer;
        private const int HeartBeatIntervalMs = 8000;
        private readonly ICoreServerControl _coreServer;
        private int _appSessionId;
        private string _appNetSourceId;

        private readonly StopScreenOperationsParameters _stopScreenOperationParameters =
            new StopScreenOperationsParameters();

        private RaServer() : base(RaConfigStatic.ServiceNetObjectsServerId,
            RaConfigStatic.ServiceNetObjectsSrvPrefix,
            new RaChannelConnectionIdentity(RaChannelConnectionType.ServiceInternal, null), "RaServer")
        {
            // Exceptions here are only logged. The fields assigned after the failing step stay
            // null.
            try
            {
                _coreServer = new CoreServer();
                _coreServer.SetEventsHandler(this);

                _sync = new SyncBinaryRequests(ClsName,
                    new SyncBinaryRequest.SendRequestDelegate(SendCommand));
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".Ctor", ex);
            }
        }

        /// <summary>
        /// Created lazily on first access and kept for the life of the process.
        /// </summary>
        internal static RaServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new RaServer();
                }
                return _instance;
            }
        }

        public void OnStart()
        {
            try
            {
                NetStart(Path.Combine(RaFolders.ServicePath(), "srv-s"));
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnStart", ex);
            }
        }

        public void OnStop()
        {
            try
            {
                // Pending synchronous requests to the app are cancelled before the core is
                // terminated and the net channel stopped.
                _sync.Cancel();
                CoreDisposeInternal("service stopped");
                NetStop();
                GalroLio.FileTransfer.FileTransfer.Terminate();

                if (OperatingSystem.IsWindows())
                {
                    SdMmfControllerService.Instance.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnStop", ex);
            }
        }

        public void OnEnterSleepMode()
        {
            // The reason tells clients whether the machine is sleeping or shutting down. The core
            // itself is disposed only during shutdown.
            var reason = ServiceState.Instance.OsShutdownInProgress
                ? RaClientDisconnectReasonCode.SystemShutdown
                : RaClientDisconnectReasonCode.SystemSleepMode;
            if (CoreStarted)
            {
                DisconnectAllClients(reason);
            }

            if (ServiceState.Instance.OsShutdownInProgress)
            {
                CoreDisposeInternal("enter sleep mode in system shutdown context");
            }
        }

        public void OnShutdown()
        {
            if (CoreStarted)
            {
                _coreServer.DisconnectAllClients(RaClientDisconnectReasonCode.SystemShutdown);
            }
        }

        public void CoreStartInternal(int sessionId, bool withoutApp, bool unattendedStartContext)
        {
            Logger.Notice($"{ClsName}.CoreStartInternal: {sessionId}, {withoutApp}, {unattendedStartContext}");
            // The flags are set before Start, so events raised during Start already see the no-app
            // mode.
            _coreServerStarted = true;
            _isStartingWithoutApp = withoutApp;

            // Only unattended starts create a registration controller. WaitForRegistration needs
            // one and returns true without it.
            if (unattendedStartContext)
            {
                _registrationController = new ServerRegistrationController(_coreServer.GetServerState());
            }

            GalroLio.Common.WebRtc.RaWebRtcControl.Instance.RestartLogging();

            _coreServer.Start(sessionId);
        }

        public void CoreDisposeInternal(string context)
        {
            var logMsg = ClsName + ".CoreDisposeInternal";
            Logger.Notice(logMsg + ": " + context);

            // Cleared before the try, so CoreStarted reports false even if teardown throws part
            // way.
            _coreServerStarted = false;
            try
            {
                // Releases any WaitForRegistration caller before the core goes away.
                _registrationController?.Complete(false, true);

                // The secure-screen state is read before Terminate, so ProcessDisconnectMode
                // decides with the state of the session being torn down.
                var onSecureDesktop = _coreServer.OnSecureScreen;
                _coreServer.Terminate(false);

                _appSessionId = 0;
                _fileTransferEventHandlers.Clear();

                DisposeHeartBeatTimer();

                ProcessDisconnectMode(onSecureDesktop);
            }
            catch (Exception ex)
            {
                Logger.Error(logMsg, ex);
            }
        }

        public bool CoreStarted => _coreServerStarted;

        public void DisconnectAllClients(RaClientDisconnectReasonCode disconnectReasonCode)
        {
            _coreServer.DisconnectAllClients(disconnectReasonCode);
        }

        /// <summary>
        /// Unlike CoreDisposeInternal, this keeps the core running. Only the app's session
        /// processing, session id, file-transfer handlers and heartbeat are dropped.
        /// </summary>
        private void CoreProcessAppValidatedStop()
        {
            Logger.Notice(ClsName + ".CoreProcessAppValidatedStop");

            _registrationController?.Complete(false, true);

            _coreServer.StopSessionProcessing(_appSessionId);
            _appSessionId = 0;
            _fileTransferEventHandlers.Clear();

            DisposeHeartBeatTimer();
        }

        public void OnRestartAppRequest(int dstSessionId)
        {
            OnStartAppRequest(dstSessionId, StartAppMode.Restart);
        }

        public void OnEnsureAppRequest(int dstSessionId)
        {
            OnStartAppRequest(dstSessionId, StartAppMode.EnsureStart);
        }

        private void OnStartAppRequest(int dstSessionId, StartAppMode mode)
        {
            // Requests that arrive while a start or restart is running are dropped. The detach
            // check also reads this flag, so it will not dispose the core while the app is being
            // restarted.
            lock (_appStartLocker)
            {
                if (_appStartInProgress)
                {
                    return;
                }

                _appStartInProgress = true;
            }

            Task.Run(() =>
            {
                try
                {
                    if (mode == StartAppMode.Restart)
                    {
                        UaEventsHandler?.RestartApplication(false, dstSessionId);
                    }
                    else
                    {
                        UaEventsHandler?.EnsureApplicationStart(false, dstSessionId);
                    }
                }
                finally
                {
                    _appStartInProgress = false;
                }
            });
        }

        public void OnUpdateSessionRequest()
        {
            // Sent through the service's own net server to the macOS service connection, so this
            // class's heartbeat is not re-armed.
            RaServiceAsNetServer.Instance.SendNetCommand("UpdateMacOsSessionInfo", null,
                new RaChannelConnectionIdentity()
                {
                    Type = RaChannelConnectionType.ServiceOnMacOs
                });
        }

        /// <summary>
        /// The return value is the controller's Wait() result. It is true when there is no
        /// controller, when an exception is thrown, or when Wait() returned true. registered starts
        /// as the current Connected state. registered and cancelled take the controller's values
        /// only when Wait() returns true.
        /// </summary>
        public bool WaitForRegistration(out bool registered, out bool cancelled)
        {
            var logMsg = ClsName + ".WaitForRegistration";
            Logger.Notice(logMsg);

            registered = false;
            cancelled = false;
            var timedOut = false;

            try
            {
                registered = _coreServer.GetServerState() == SioState.Connected;

                if (_registrationController == null)
                {
                    Logger.Error(logMsg + ": invalid context");

                    timedOut = true;
                }
                else
                {
                    timedOut = _registrationController.Wait();

                    if (timedOut)
                    {
                        registered = _registrationController.Result;
                        cancelled = _registrationController.CancellationContext;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(logMsg, ex);

                timedOut = true;
            }

            // Done runs on every path, including a missing controller or an exception.
            _registrationController?.Done();

            return timedOut;
        }

        public void OnConfigChanged(RaConfigChanges changes)
        {
            if (!changes.ServerReconnectionRequired)
            {
                return;
            }

            if (NetInUse)
            {
                return;
            }

            _coreServer.GetActiveIncomingConnectionsCount();
        }

        public void OnHidChanged()
        {
            if (_coreServer.GetActiveIncomingConnectionsCount() == 0)
                return;

            // Any change while clients are connected drops them all, using the sleep-mode reason.
            DisconnectAllClients(RaClientDisconnectReasonCode.SystemSleepMode);
        }

        private void ProcessDisconnectMode(bool onSecureDesktop)
        {
            try
            {
                // Runs only when the last parameters from the app enabled session changes on
                // shutdown. Reset consumes them, so a later disposal does nothing until the app
                // sends new parameters. Windows and the secure desktop stop after the reset.
                if (!_stopScreenOperationParameters.WindowsSessionModificationsOnAppShutdownEnabled)
                {
                    return;
                }

                _stopScreenOperationParameters?.Reset();

                if (OperatingSystem.IsWindows())
                {
                    return;
                }

                if (onSecureDesktop)
                {
                    return;
                }

                UaEventsHandler.ProcessDisconnectModeMacOs();
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".ProcessDisconnectMode", ex);
            }
        }

        private bool SendCommand(string command, byte[] data = null, object reqNetCommandAsObject = null)
        {
            RaChannelConnectionIdentity connectionIdentity;
            string sourceId;

            // Without a request object, the message goes to the app over the internal channel,
            // using the source id stored by Start or Attach. With one, the reply goes back to the
            // connection and source that sent the request. The method always returns true; send
            // errors surface as exceptions.
            if (reqNetCommandAsObject == null)
            {
                connectionIdentity = new RaChannelConnectionIdentity()
                {
                    Type = RaChannelConnectionType.ServiceInternal
                };
                sourceId = _appNetSourceId;
            }
            else // from RaClient
            {
                var reqNetCommand = reqNetCommandAsObject as NetCommand;
                connectionIdentity = reqNetCommand.ConnectionIdentity;
                sourceId = reqNetCommand.SourceId;
            }

            base.SendNetCommand(command, data, connectionIdentity, sourceId);

            // Every send, the heartbeat included, re-arms the one-shot 8000 ms timer. While the
            // app stays connected, HB therefore goes out at most 8 s after the last message. Once
            // NetInUse is false, HeartBeatProc sends nothing, so the timer is not re-armed until
            // the next send.
            SetHeartBeatTimer();

            return true;
        }

        /// <summary>
        /// Heartbeats are sent only on Windows. Elsewhere both timer methods do nothing.
        /// </summary>
        private bool HeartBeatRequired => OperatingSystem.IsWindows();

        private void SetHeartBeatTimer()
        {
            if (!HeartBeatRequired)
            {
                return;
            }

            lock (_heartBeatLocker)
            {
                _heartBeatTimer?.Dispose();

                // One-shot timer: the period is Timeout.Infinite, so each firing depends on
                // SendCommand re-arming it.
                _heartBeatTimer = new Timer(HeartBeatProc,
                    null,
                    HeartBeatIntervalMs,
                    Timeout.Infinite);
            }
        }

        private void DisposeHeartBeatTimer()
        {
            if (!HeartBeatRequired)
            {
                return;
            }

            lock (_heartBeatLocker)
            {
                try
                {
                    // Timer.Dispose may be called repeatedly. The field keeps the disposed timer
                    // until SetHeartBeatTimer replaces it.
                    _heartBeatTimer?.Dispose();
                }
                catch
                {
                    // ignored
                }
            }
        }

        private void HeartBeatProc(Object state)
        {
            try
            {
                if (NetInUse)
                {
                    SendCommand("HB", null, null);
                }
            }
            catch
            {
                // ignored
            }
        }

        protected override void OnNetClientsDisconnected()
        {
            var logMsg = ClsName + ".NetClientsDisconnectedEventsHandler"; 
            
            // An offline core has nothing to tear down. With no incoming connections left, the
            // core is disposed on Windows only, because there is nothing to keep serving.
            if (_coreServer.GetServerState() == SioState.Offline)
            {
                return;
            }

            if (_coreServer.GetActiveIncomingConnectionsCount() == 0)
            {
                if (OperatingSystem.IsWindows())
                {
                    CoreDisposeInternal("application detached, no incoming connections");
                }

                return;
            }

            // Expected: requested by application
            if (AppForcedCloseInProgress)
            {
                Logger.Notice(logMsg + ": application detachment is validated");
                CoreProcessAppValidatedStop();
                return;
            }

            // Expected: initiated by administrator
            if (ServiceState.Instance.OsShutdownInProgress)
            {
                Logger.Notice(logMsg + ": application detached, shutdown is expected");
                return;
            }

            if (_appSessionId == 0)
            {
                CoreDisposeInternal("application detached, no session info");
                return;
            }

            // On Windows the detach is checked again after 5 s. If the app has reconnected
            // (NetInUse) or a restart is running, the core is left alone. On other platforms the
            // thread returns at once and only the synchronous checks above apply.
            var appDetachedThread = new Thread(() =>
            {
                if (!OperatingSystem.IsWindows())
                {
                    return;
                }

                CommonOsObjects.Kernel.DelayTask(5000).Wait();

                if (NetInUse)
                {
                    return;
                }

                if (_appStartInProgress)
                {
                    return;
                }

                var sessionIsAlive = CommonOsObjects.SysState.UserSessionIsAlive(_appSessionId);

                if (sessionIsAlive)
                {
                    if (OperatingSystem.IsWindows())
                    {
                        sessionIsAlive = WinSdInstances.AgentIsRunning(_appSessionId);
                    }
                    else
                    {
                        sessionIsAlive = MacSdInstances.AgentIsRunning(_appSessionId);
                    }
                }

                _appSessionId = 0;

                // The core is disposed only when the user session is alive and its agent is
                // running. If the session is gone, the session id is still cleared but the core
                // keeps running for the remaining incoming connections.
                if (sessionIsAlive)
                {
                    CoreDisposeInternal("application detached unexpectedly");
                }
            });
            appDetachedThread.Start();
        }

        /// <summary>
        /// Hands each command from the app to its handler; a reply to one of this side's requests
        /// goes to the request that waits for it, and other commands are ignored.
        /// </summary>
        protected override void OnNetCommand(object sender, NetCommandEventArgs e)
        {
            var cmd = e.NetCommand.BinaryCommand.Command;

            try
            {
                switch (cmd)
                {
                    case RaCommands.Srv.Start:
                        InCmd_Start(e.NetCommand);
                        break;
                    case RaCommands.Srv.Attach:
                        InCmd_Attach(e.NetCommand);
                        break;
                    case RaCommands.Srv.GetSelectedWindow:
                        InCmd_GetSelectedWindow(e.NetCommand);
                        break;
                    case RaCommands.Srv.SetSelectedWindow:
                        InCmd_SetSelectedWindow(e.NetCommand);
                        break;
                    case RaCommands.Srv.SendChatText:
                        InCmd_SendChatText(e.NetCommand);
                        break;
                    case RaCommands.Srv.SendChatTypeNotification:
                        InCmd_SendChatTypeNotification(e.NetCommand);
                        break;
                    case RaCommands.Srv.GetScreenConfig:
                        InCmd_GetScreenConfig(e.NetCommand);
                        break;
                    case RaCommands.Srv.SetScreenConfig:
                        InCmd_SetScreenConfig(e.NetCommand);
                        break;
                    case RaCommands.Srv.GenerateInvitation:
                        InCmd_GenerateInvitation(e.NetCommand);
                        break;
                    case RaCommands.Srv.RevertInvitation:
                        InCmd_RevertInvitation(e.NetCommand);
                        break;
                    case RaCommands.Srv.ResolveInvitation:
                        InCmd_ResolveInvitation(e.NetCommand);
                        break;
                    case RaCommands.Srv.DeleteInvitation:
                        InCmd_DeleteInvitation(e.NetCommand);
                        break;
                    case RaCommands.Srv.ResetPassword:
                        InCmd_ResetPassword(e.NetCommand);
                        break;
                    case RaCommands.Srv.SendFileTransferSendRequest:
                        InCmd_SendFileTransferSendRequest(e.NetCommand);
                        break;
                    case RaCommands.Srv.ToggleSessionRecording:
                        InCmd_ToggleSessionRecording(e.NetCommand);
                        break;
                    case RaCommands.Srv.IsSessionRecordingInProgress:
                        InCmd_IsSessionRecordingInProgress(e.NetCommand);
                        break;
                    case RaCommands.Srv.SendInvitationRefusal:
                        InCmd_SendInvitationRefusal(e.NetCommand);
                        break;
                    case RaCommands.Srv.DisconnectAllClients:
                        InCmd_DisconnectAllClients(e.NetCommand);
                        break;
                    case RaCommands.Srv.DisconnectClient:
                        InCmd_DisconnectClient(e.NetCommand);
                        break;
                    case RaCommands.Srv.ToggleClientControlEnabled:
                        InCmd_ToggleClientControlEnabled(e.NetCommand);
                        break;
                    case RaCommands.Srv.SendClientAudioParameters:
                        InCmd_SendClientAudioParameters(e.NetCommand);
                        break;
                    case RaCommands.Srv.SendSwitchRolesGeneralRequest:
                        InCmd_SendSwitchRolesGeneralRequest(e.NetCommand);
                        break;
                    case RaCommands.Srv.SendSwitchRolesGeneralResponse:
                        InCmd_SendSwitchRolesGeneralResponse(e.NetCommand);
                        break;
                    case RaCommands.Srv.GetServerState:
                        InCmd_GetServerState(e.NetCommand);
                        break;
                    case RaCommands.Srv.GetServerIdentity:
                        InCmd_GetServerIdentity(e.NetCommand);
                        break;
                    case RaCommands.Srv.GetActiveIncomingConnectionsCount:
                        InCmd_GetActiveIncomingConnectionsCount(e.NetCommand);
                        break;
                    case RaCommands.Srv.GetActiveIncomingConnections:
                        InCmd_GetActiveIncomingConnections(e.NetCommand);
                        break;
                    case RaCommands.Srv.SendConnectionRating:
                        InCmd_SendConnectionRating(e.NetCommand);
                        break;
                    case RaCommands.Srv.SetEncryptionRequired:
                        InCmd_SetEncryptionRequired(e.NetCommand);
                        break;
                    case RaCommands.Srv.GetSaRsaPubKey:
                        InCmd_GetSaRsaPubKey(e.NetCommand);
                        break;
                    case RaCommands.Srv.FileTransferCancel:
                        InCmd_FileTransferCancel(e.NetCommand);
                        break;
                    default:
                        if (SyncBinaryRequest.ParseId(cmd))
                        {
                            _sync.OnResponse(cmd, e.NetCommand.BinaryCommand.Data);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnNetCommand(" + cmd + ")", ex);
            }
        }

        private void InCmd_Start(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _appSessionId = extractor.GetInt();
            _appNetSourceId = netCommand.SourceId;
            CoreStartInternal(_appSessionId, false, false);
        }

        private void InCmd_Attach(NetCommand netCommand)
        {
            _isStartingWithoutApp = false;

            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var appSessionId = extractor.GetInt();
            Logger.Notice($"got attach command, appSessionId={appSessionId}, activeSessionId={_coreServer.ActiveSessionId}");

            if (!OperatingSystem.IsWindows())
            {
                // Outside Windows, an attach from a session other than the core's active one is
                // ignored when the core has an active session (id above 0). Windows accepts every
                // attach.
                if (_coreServer.ActiveSessionId > 0 && _coreServer.ActiveSessionId != appSessionId)
                {
                    return;
                }
            }

            _appSessionId = appSessionId;
            _appNetSourceId = netCommand.SourceId;

            _coreServer.Attach(_appSessionId);

            // After attaching on non-Windows, the app gets the current connection list. If there
            // are no connections and the core is running, it gets OUT-GO-AUTO instead.
            if (!OperatingSystem.IsWindows())
            {
                var incomingConnections = _coreServer.GetActiveIncomingConnections();

                if (incomingConnections.Count > 0)
                {
                    IncomingConnectionsListChanged(incomingConnections, false);
                }
                else if (_coreServerStarted)
                {
                    // On Unix app can be created (Attached) on lock context on user login page as UnattendedSession instance.
                    // Send OUT-GO-AUTO to return to automatic mode if there are no current incoming connections:
                    SendCommand("OUT-GO-AUTO", null, null);
                }
            }
        }

        /// <summary>
        /// Request/reply commands below start with the name of the reply event. The reply goes back
        /// to the requester.
        /// </summary>
        private void InCmd_GetSelectedWindow(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var evt = extractor.GetString(typeof(byte));
            
            var builder = new ByteArrayBuilder();
            // With no selected window, a null string is sent.
            builder.AppendString(_coreServer.SelectedWindow?.ToString(), typeof(int));

            SendCommand(evt, builder.Data(), netCommand);
        }

        private void InCmd_SetSelectedWindow(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var windowInfoString = extractor.GetString(typeof(short));

            // An empty or missing string clears the selection.
            WindowInfoBase windowInfo = String.IsNullOrEmpty(windowInfoString)
                ? null
                : ToAndFromString<WindowInfoBase>.FromString(windowInfoString, null, true);

            _coreServer.SelectedWindow = windowInfo;
        }
        
        private void InCmd_SendChatText(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.SendChatText(extractor.GetString(typeof(int)));
        }

        private void InCmd_SendChatTypeNotification(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.SendChatTypeNotification(extractor.GetBool());
        }

        private void InCmd_GetScreenConfig(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var evt = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            builder.AppendString(_coreServer.GetScreenConfig().ToString(), typeof(int));

            SendCommand(evt, builder.Data(), netCommand);
        }

        private void InCmd_SetScreenConfig(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            // Arguments are read in order: int-length config string, then two bools.
            _coreServer.SetScreenConfig(ScreenConfig.FromString(extractor.GetString(typeof(int))),
                extractor.GetBool(), extractor.GetBool());
        }

        private void InCmd_GenerateInvitation(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            // Both enums arrive as single bytes and are parsed by their numeric value.
            _coreServer.GenerateInvitation(
                (InvitationType) Enum.Parse(typeof(InvitationType), extractor.GetByte().ToString()),
                (InvitationDirection) Enum.Parse(typeof(InvitationDirection), extractor.GetByte().ToString()),
                ToAndFromString<RaInvitationLifetime>.FromStringNoNull(extractor.GetString(typeof(short)), true));
        }

        private void InCmd_RevertInvitation(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.RevertInvitation(ToAndFromString<Invitation>
                .FromString(extractor.GetString(typeof(short)), null, true));
        }

        private void InCmd_ResolveInvitation(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.ResolveInvitation(extractor.GetString(typeof(byte)));
        }

        private void InCmd_DeleteInvitation(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.DeleteInvitation(ToAndFromString<Invitation>
                .FromString(extractor.GetString(typeof(short)), null, true));
        }

        private void InCmd_ResetPassword(NetCommand netCommand)
        {
            _coreServer.ResetPassword();
        }

        private void InCmd_SendFileTransferSendRequest(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var clientId = extractor.GetString(typeof(byte));
            var folderPath = extractor.GetString(typeof(int));

            _coreServer.SendFileTransferSendRequest(clientId, folderPath);
        }

        private void InCmd_ToggleSessionRecording(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var evt = extractor.GetString(typeof(byte));

            _coreServer.ToggleSessionRecording();
            SendCommand(evt, null, netCommand);
        }

        private void InCmd_IsSessionRecordingInProgress(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var evt = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            builder.AppendBool(_coreServer.SessionRecordingInProgress());

            SendCommand(evt, builder.Data(), netCommand);
        }

        private void InCmd_SendInvitationRefusal(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.SendInvitationRefusal(
                extractor.GetString(typeof(byte)),
                extractor.GetString(typeof(int)));
        }

        private void InCmd_DisconnectAllClients(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            DisconnectAllClients((RaClientDisconnectReasonCode) Enum.Parse(typeof(RaClientDisconnectReasonCode),
                extractor.GetInt().ToString()));
        }

        private void InCmd_DisconnectClient(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.DisconnectClient(
                extractor.GetString(typeof(byte)),
                (RaClientDisconnectReasonCode) Enum.Parse(typeof(RaClientDisconnectReasonCode),
                    extractor.GetInt().ToString()));
        }

        private void InCmd_ToggleClientControlEnabled(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var clientId = extractor.GetString(typeof(byte));

            _coreServer.ToggleClientControlEnabled(clientId);
        }

        private void InCmd_SendClientAudioParameters(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.SendClientAudioParameters(
                extractor.GetString(typeof(byte)),
                ToAndFromString<RaAudioParameters>.FromStringNoNull(extractor.GetString(typeof(short)), true));
        }

        private void InCmd_SendSwitchRolesGeneralRequest(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.SendSwitchRolesGeneralRequest(extractor.GetString(typeof(byte)));
        }

        private void InCmd_SendSwitchRolesGeneralResponse(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            _coreServer.SendSwitchRolesGeneralResponse(extractor.GetString(typeof(byte)), extractor.GetBool());
        }

        private void InCmd_GetServerState(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var evt = extractor.GetString(typeof(byte));

            string stateError;
            string didsonnectReason;
            // Reply layout: int state, int-length error text, int-length disconnect reason. It
            // matches the OUT-SRV-STATE-CHG event.
            var state = _coreServer.GetServerState(out stateError, out didsonnectReason);

            var builder = new ByteArrayBuilder();
            builder.AppendInt((int)state);
            builder.AppendString(stateError, typeof(int));
            builder.AppendString(didsonnectReason, typeof(int));

            SendCommand(evt, builder.Data(), netCommand);
        }

        private void InCmd_GetServerIdentity(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var evt = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            builder.AppendString(_coreServer.GetServerIdentity()?.ToString(), typeof(int));

            SendCommand(evt, builder.Data(), netCommand);
        }

        private void InCmd_GetActiveIncomingConnectionsCount(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var evt = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            builder.AppendInt(_coreServer.GetActiveIncomingConnectionsCount());

            SendCommand(evt, builder.Data(), netCommand);
        }

        private void InCmd_GetActiveIncomingConnections(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            var evt = extractor.GetString(typeof(byte));

            var builder = new ByteArrayBuilder();
            // Reply layout: int count, then one int-length string per connection. The count and
            // the list come from two separate core calls.
            builder.AppendInt(_coreServer.GetActiveIncomingConnectionsCount());

            foreach (var incomingConnection in _coreServer.GetActiveIncomingConnections())
            {
                builder.AppendString(incomingConnection.ToString(), typeof(int));
            }

            SendCommand(evt, builder.Data(), netCommand);
        }

        private void InCmd_SendConnectionRating(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);

            _coreServer.SendConnectionRating(
                extractor.GetString(typeof(byte)),
                extractor.GetInt());
        }

        private void InCmd_SetEncryptionRequired(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);
            // Saved at once, so the setting persists across restarts.
            RaConfig.Instance.ServerConfig.IsEncryptionRequired = extractor.GetBool();
            RaConfig.Instance.Save();
        }

        private void InCmd_GetSaRsaPubKey(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);

            var evt = extractor.GetString(typeof(byte));
            var builder = new ByteArrayBuilder();

            builder.AppendString(RaConfig.Instance.ServerConfig
                .GetRsaPublicKeyBase64(false), typeof(short));

            // The reply carries no request object, so it goes to the app's stored source id and
            // not to the requester.
            SendCommand(evt, builder.Data());
        }

        private void InCmd_FileTransferCancel(NetCommand netCommand)
        {
            var extractor = new ByteArrayExtractor(netCommand.BinaryCommand.Data);

            var clientId = extractor.GetString(typeof(byte));
            var folderId = extractor.GetString(typeof(byte));

            object dialogValue = null;
            // The second string is parsed as a bool for the dialog value. Empty leaves it null;
            // any other text that is not "true"/"false" makes bool.Parse throw.
            var dialogItem = folderId;
            if (!string.IsNullOrEmpty(dialogItem))
            {
                dialogValue = bool.Parse(dialogItem);
            }

            List<Guid> fileIds = null;
            // Zero or a negative count gives a null list. A count of 3 runs the loop with 2, 1, 0,
            // reading three byte-length GUID strings.
            var fileIdsCount = extractor.GetInt();
            if (fileIdsCount > 0)
            {
                fileIds = new List<Guid>(fileIdsCount);
                while (--fileIdsCount > -1)
                {
                    fileIds.Add(Guid.Parse(extractor.GetString(typeof(byte))));
                }
            }

            // The indexer throws KeyNotFoundException when no handler was registered for this
            // client, or when the handlers were cleared on stop.
            _fileTransferEventHandlers[clientId].FileTransferControl.CancelFileTransfer(dialogValue, fileIds);
        }

        public void ScreenStateUpdated(ScreenState screenState)
        {
            try
            {
                // Events for the app UI are skipped when the core was started without an app.
                if (!_isStartingWithoutApp)
                {
                    var builder = new ByteArrayBuilder();
                    builder.AppendByte((byte) screenState);
                    SendCommand("OUT-SCR-STATE-UPD", builder.Data());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".ScreenStateUpdated", ex);
            }
        }

        public void SetVisibleConnectionSoundState(string clientId, RaSoundState soundState)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(clientId, typeof(byte));
                builder.AppendByte((byte) soundState);
                SendCommand("OUT-CONN-SND-STATE", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".SetVisibleConnectionSoundState", ex);
            }
        }

        public void SioServerStateChanged(SioState state, string stateError, string disconnectReason)
        {
            try
            {
                if (!_isStartingWithoutApp)
                {
                    var builder = new ByteArrayBuilder();
                    builder.AppendInt((int) state);
                    builder.AppendString(stateError, typeof(int));
                    builder.AppendString(disconnectReason, typeof(int));
                    SendCommand("OUT-SRV-STATE-CHG", builder.Data());
                }

                // The registration controller is told of every state change, whether or not an app
                // is attached.
                if (_registrationController != null)
                {
                    _registrationController.OnStateChanged(state);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".SioServerStateChanged", ex);
            }
        }

        public void SioServerIdentityChanged(SioServerIdentity identity)
        {
            try
            {
                if (!_isStartingWithoutApp)
                {
                    var builder = new ByteArrayBuilder();
                    builder.AppendString(identity.ToString(), typeof(int));
                    SendCommand("OUT-SRV-ID-CHG", builder.Data());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".SioServerIdentityChanged", ex);
            }
        }

        public void OnClientLogin(string clientId)
        {
            try
            {
                if (!_isStartingWithoutApp)
                {
                    var builder = new ByteArrayBuilder();
                    builder.AppendString(clientId, typeof(byte));
                    SendCommand("OUT-ON-CL-LOGIN", builder.Data());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnClientLogin", ex);
            }
        }

        public void IncomingConnectionsListChanged(List<IncomingConnection> activeIncomingConnections,
            bool forceShutdownCheck)
        {
            try
            {
                if (NetInUse)
                {
                    var builder = new ByteArrayBuilder();
                    // Layout: int count, that many int-length connection strings, then the
                    // shutdown-check flag.
                    builder.AppendInt(activeIncomingConnections.Count);
                    foreach (var connection in activeIncomingConnections)
                    {
                        builder.AppendString(connection.ToString(), typeof(int));
                    }

                    builder.AppendBool(forceShutdownCheck);
                    SendCommand("OUT-CONN-LST-CHG", builder.Data());

                    // On non-Windows the core does not wait for the app to detach. An empty list
                    // disposes it right away.
                    if (!OperatingSystem.IsWindows() && activeIncomingConnections.Count == 0)
                    {
                        CoreDisposeInternal("incoming connections stopped, do not wait for application detachment on unix");
                    }
                }
                else
                {
                    // With no app connected and no connections left, the core is disposed and app
                    // processes are closed.
                    if (activeIncomingConnections.Count == 0)
                    {
                        // Stop service when the application does not communicate with it:
                        CoreDisposeInternal("incoming connections stopped, application is detached/not loaded");
                        CommonRaOsObjects.RaApp.CloseAppProcesses(0, false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".IncomingConnectionsListChanged", ex);
            }
        }

        public void OnShowMessageRequest(string message)
        {
            try
            {
                // Without an app the message can only be logged.
                if (_isStartingWithoutApp)
                {
                    Logger.Notice(ClsName + ".OnShowMessageRequest: " + message);
                }
                else
                {
                    var builder = new ByteArrayBuilder();
                    builder.AppendString(message, typeof(int));
                    SendCommand("OUT-SHOW-MSG", builder.Data());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnShowMessageRequest", ex);
            }
        }

        public bool OnControlRequest(IncomingConnection incomingConnection, bool isManual)
        {
            var logMsg = ClsName + ".OnControlRequest";
            try
            {
                // Confirmation needs a live app connection. Without one, or on a null reply, the
                // request is refused.
                if (!NetInUse)
                {
                    Logger.Error(logMsg + ": connection lost");
                    return false;
                }

                var builder = new ByteArrayBuilder();
                var id = SyncBinaryRequest.GetNewId();
                builder.AppendString(id, typeof(byte));
                builder.AppendString(incomingConnection.ToString(), typeof(int));
                builder.AppendBool(isManual);

                var response = _sync.ExecuteRequest("OUT-CTRL-REQ", id, builder.Data());

                if (response == null)
                {
                    return false;
                }

                var extractor = new ByteArrayExtractor(response);
                return extractor.GetBool();
            }
            catch (Exception ex)
            {
                // Request failures are logged by message only; other exceptions with the stack.
                if (ex is SyncBinaryRequestException)
                {
                    Logger.Error(logMsg + ": " + ex.Message);
                }
                else
                {
                    Logger.Error(logMsg, ex);
                }

                return false;
            }
        }

        public bool OnSwitchRolesGeneralRequest(IncomingConnection incomingConnection, string serverId,
            string rsaPublicKeyBase64)
        {
            var logMsg = ClsName + ".OnSwitchRolesGeneralRequest";
            try
            {
                if (!NetInUse)
                {
                    Logger.Error(logMsg + ": connection lost");
                    return false;
                }

                var builder = new ByteArrayBuilder();
                var id = SyncBinaryRequest.GetNewId();
                builder.AppendString(id, typeof(byte));
                builder.AppendString(incomingConnection.ToString(), typeof(int));
                builder.AppendString(serverId, typeof(byte));
                builder.AppendString(rsaPublicKeyBase64, typeof(int));

                var response = _sync.ExecuteRequest("OUT-SW-ROLES-REQ", id, builder.Data());
                if (response == null)
                {
                    return false;
                }

                var extractor = new ByteArrayExtractor(response);
                return extractor.GetBool();
            }
            catch (Exception ex)
            {
                if (ex is SyncBinaryRequestException)
                {
                    Logger.Error(logMsg + ": " + ex.Message);
                }
                else
                {
                    Logger.Error(logMsg, ex);
                }

                return false;
            }
        }

        public void OnSwitchRolesGeneralResponse(IncomingConnection incomingConnection, bool result, string serverId,
            string rsaPublicKeyBase64)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(incomingConnection.ToString(), typeof(int));
                builder.AppendBool(result);
                builder.AppendString(serverId, typeof(byte));
                builder.AppendString(rsaPublicKeyBase64, typeof(int));

                SendCommand("OUT-SW-ROLES-RESP", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnSwitchRolesGeneralResponse", ex);
            }
        }

        public string GetSwitchRolesPassword()
        {
            try
            {
                var response = _sync.ExecuteRequest("OUT-GET-SW-ROLES-PWD", 5000);
                if (response == null)
                {
                    return null;
                }

                var extractor = new ByteArrayExtractor(response);
                return extractor.GetString(typeof(byte));
            }
            catch (Exception ex)
            {
                var logMsg = ClsName + ".GetSwitchRolesPassword";
                if (ex is SyncBinaryRequestException)
                {
                    Logger.Error(logMsg + ": " + ex.Message);
                }
                else
                {
                    Logger.Error(logMsg, ex);
                }

                return null;
            }
        }

        public void ResetClientToHostRolesSwitch()
        {
            try
            {
                SendCommand("OUT-SW-ROLES-CH-RST");
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".ResetClientToHostRolesSwitch", ex);
            }
        }

        public bool ConfirmIncomingConnection(IncomingConnection incomingConnection, out RaConnectionErrorCode connErrorCode,
            out string refusalMessage)
        {
            // Without an app there is nobody to ask, so every incoming connection is accepted with
            // control enabled. The join-with-PIN path below has no such bypass.
            if (_isStartingWithoutApp)
            {
                connErrorCode = RaConnectionErrorCode.Unknown;
                refusalMessage = null;

                incomingConnection.ControlEnabled = true;

                return true;
            }

            return SrvConfirmIncomingConnection("OUT-CNF-CONN", incomingConnection, out connErrorCode, out refusalMessage);
        }

        public bool ConfirmJoinSessionPinMode(IncomingConnection incomingConnection, out RaConnectionErrorCode connErrorCode,
            out string refusalMessage)
        {
            return SrvConfirmIncomingConnection("OUT-CNF-JOIN-PIN", incomingConnection, out connErrorCode, out refusalMessage);
        }

        private bool SrvConfirmIncomingConnection(string command, IncomingConnection incomingConnection, out RaConnectionErrorCode connErrorCode,
            out string refusalMessage)
        {
            var logMsg = ClsName + ".SrvConfirmIncomingConnection";
            connErrorCode = RaConnectionErrorCode.Unknown;
            refusalMessage = null;

            try
            {
                // On non-Windows the connection is granted control up front. The three cases below
                // confirm it without asking the app. When the app is asked, its reply overwrites
                // ControlEnabled.
                if (!OperatingSystem.IsWindows())
                {
                    // Auto-confirm is not supported on UNX:
                    incomingConnection.ControlEnabled = true;
                    if (incomingConnection.DuplicatesPreviousOne)
                    {
                        // Already confirmed by other channel
                        return true;
                    }

                    if (command == "OUT-CNF-CONN" && !incomingConnection.Unattended.JoinSessionMode.DialogModeIsSet)
                    {
                        // Confirm by service authority for automatic connection mode
                        return true;
                    }

                    if (command == "OUT-CNF-JOIN-PIN" && !incomingConnection.Unattended.JoinSessionMode.PinModeIsSet)
                    {
                        // Confirm by service authority for automatic pin connection mode
                        return true;
                    }
                }

                // Nothing is sent until the app has both connected and attached a session. After
                // 30 s the caller gets ServiceNotAvailable.
                if (!WaitForAppConnection(30000))
                {
                    connErrorCode = RaConnectionErrorCode.ServiceNotAvailable;
                    Logger.Error(logMsg + ": connection lost");
                    return false;
                }

                // Request layout: request id, connection, current server password. The reply is
                // read in order: bool result, int error code, int-length refusal text, bool
                // control-enabled. Both sides must use the same field order and length types.
                var builder = new ByteArrayBuilder();
                var id = SyncBinaryRequest.GetNewId();
                builder.AppendString(id, typeof(byte));
                builder.AppendString(incomingConnection.ToString(), typeof(int));
                builder.AppendString(_coreServer.GetServerIdentity().Credentials.Password, typeof(byte));

                var response = _sync.ExecuteRequest(command, id, builder.Data());

                // A null response is a refusal with error code Unknown and no refusal message.
                if (response == null)
                {
                    return false;
                }

                var extractor = new ByteArrayExtractor(response);
                var result = extractor.GetBool();
                // Enum.Parse on the numeric string also accepts values that are not named members,
                // so any int from the app becomes a code.
                connErrorCode = (RaConnectionErrorCode)
                    Enum.Parse(typeof(RaConnectionErrorCode), extractor.GetInt().ToString());
                refusalMessage = extractor.GetString(typeof(int));
                incomingConnection.ControlEnabled = extractor.GetBool();

                if (!result)
                {
                    UaEventsHandler?.OnIncomingConnectionDeclined();
                }

                return result;
            }
            catch (Exception ex)
            {
                if (ex is SyncBinaryRequestException)
                {
                    Logger.Error(logMsg + ": " + ex.Message);
                }
                else
                {
                    Logger.Error(logMsg, ex);
                }

                return false;
            }
        }

        /// <summary>
        /// Waits for a net client, then polls every 100 ms until Start or Attach has set a session
        /// id. The stopwatch covers both phases. With 30000, the whole wait ends shortly after 30
        /// s, even if most of it was spent in NetWaitForConnections.
        /// </summary>
        private bool WaitForAppConnection(int timeoutMs)
        {
            var watch = new Stopwatch();
            watch.Start();
            if (!NetWaitForConnections(timeoutMs))
            {
                return false;
            }

            while (true)
            {
                // UA may restart during Attach()
                if (_appSessionId > 0)
                {
                    return true;
                }

                if (watch.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }

                CommonOsObjects.Kernel.DelayTask(100).Wait();
            }
        }

        public void OnChatMessage(RaChatMessage message)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(message.ToString(), typeof(int));
                SendCommand("OUT-CHT-MSG", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnChatMessage", ex);
            }
        }

        public void OnChatTypeNotification(RaChatTypeNotification typeNotification)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(typeNotification.ToString(), typeof(int));
                SendCommand("OUT-CHT-T-NTF", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnChatTypeNotification", ex);
            }
        }

        public void OnGenerateInvitationResponse(bool result, Invitation invitation, string error)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendBool(result);
                builder.AppendString(invitation.ToString(), typeof(short));
                builder.AppendString(error, typeof(int));
                SendCommand("OUT-GEN-INV-RESP", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnGenerateInvitationResponse", ex);
            }
        }

        public void OnResolveInvitationResponse(bool result,
            InvitationDirection direction,
            InvitationType type,
            string serverId,
            RaSystemInfo serverSystemInfo,
            DateTime? startDate,
            DateTime? endDate,
            SioErrorCode errorCode,
            string errorText)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendBool(result);
                builder.AppendByte((byte) direction);
                builder.AppendByte((byte) type);
                builder.AppendString(serverId, typeof(byte));
                builder.AppendString(serverSystemInfo?.ToString(), typeof(int));
                // A missing date is sent as 0 ticks, the same value as DateTime.MinValue.
                builder.AppendLong(startDate.HasValue ? startDate.Value.Ticks : 0);
                builder.AppendLong(endDate.HasValue ? endDate.Value.Ticks : 0);
                builder.AppendInt((int) errorCode);
                builder.AppendString(errorText, typeof(int));
                SendCommand("OUT-RSLV-INV-RESP", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnResolveInvitationResponse", ex);
            }
        }

        public void OnStartAsInvitationClient(Invitation invitation)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(invitation.ToString(), typeof(short));
                SendCommand("OUT-INV-CLI-START", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnStartAsInvitationClient", ex);
            }
        }

        public void OnInvitationRefusal(string computerName, string refusalMessage)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(computerName, typeof(short));
                builder.AppendString(refusalMessage, typeof(int));
                SendCommand("OUT-INV-RFSL", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnInvitationRefusal", ex);
            }
        }

        public void OnClientVideoRecorderState(IncomingConnection incomingConnection, bool inProgress)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(incomingConnection.ToString(), typeof(int));
                builder.AppendBool(inProgress);
                SendCommand("OUT-CL-REC-STATE", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnClientVideoRecorderState", ex);
            }
        }

        public void OnExternalNotification(ExternalNotification notification)
        {
            try
            {
                if (!_isStartingWithoutApp)
                {
                    var builder = new ByteArrayBuilder();
                    builder.AppendString(notification.ToString(), typeof(int));
                    SendCommand("OUT-EXT-NTF", builder.Data());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnExternalNotification", ex);
            }
        }

        public void OnAppUpdateRequest()
        {
            try
            {
                // Update requests are forwarded on Windows only.
                if (OperatingSystem.IsWindows())
                {
                    SendCommand("OUT-APP-UPD");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnAppUpdateRequest", ex);
            }
        }

        public void OpenManagedBackup(string adminId)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(adminId, typeof(short));
                SendCommand("OUT-OPEN-MBACKUP", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OpenManagedBackup", ex);
            }
        }

        public void OnFileTransferDropData(string clientId, Point mousePoint, string filesInfo)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(clientId, typeof(byte));
                builder.AppendInt(mousePoint.X);
                builder.AppendInt(mousePoint.Y);
                builder.AppendString(filesInfo, typeof(int));
                SendCommand("OUT-FT-DROP-DATA", builder.Data());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnFileTransferDropData", ex);
            }
        }

        public void OnRemoteClipboardData(RaClipboardData data)
        {
            try
            {
                SendCommand("OUT-CLIP-DATA", data.ToBinary());
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnRemoteClipboardData", ex);
            }
        }

        /// <summary>
        /// Parameters go to the app as a short-length string before being kept locally.
        /// </summary>
        public void SetStopScreenOperationsParameters(StopScreenOperationsParameters stopScreenOperationsParameters)
        {
            try
            {
                var builder = new ByteArrayBuilder();
                builder.AppendString(stopScreenOperationsParameters.ToString(), typeof(short));
                SendCommand("OUT-STOP-P", builder.Data());

                // Copied only after the send succeeds. If sending throws, the local parameters
                // stay as they were, and ProcessDisconnectMode keeps using the old values.
                stopScreenOperationsParameters.CopyTo(_stopScreenOperationParameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".SetStopScreenOperationsParameters", ex);
            }
        }

        public void EnsureFileTransferEventsHandler(string clientId, IFileTransferControlBase fileTransferControl)
        {
            // The first control registered for a client wins. Later calls for the same client keep
            // the existing handler. Handlers are cleared when the core is disposed or the app
            // stops.
            if (!_fileTransferEventHandlers.TryGetValue(clientId, out var handler))
            {
                handler = new ServerFileTransferEventsHandler(clientId, SendCommand);
                handler.SetFileTransferControl(fileTransferControl);
                _fileTransferEventHandlers.Add(clientId, handler);
            }
        }

        private ServerAudioEventsHandler _audioEventsHandler;

        /// <summary>
        /// Created once and reused. It is not cleared when the core is disposed.
        /// </summary>
        public IAudioEventsHandler GetAudioEventsHandler()
        {
            if (_audioEventsHandler == null)
            {
                _audioEventsHandler = new ServerAudioEventsHandler(SendCommand);
            }

            return _audioEventsHandler;
        }
    }
}
