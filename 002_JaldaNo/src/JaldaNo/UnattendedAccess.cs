using GalroLio.Common;
using static GalroLio.Common.Sd.SdFiles;
using GalroLio.CommonHelpers;
using GalroLio.CorpServices;
using GalroLio.Server;
using JaldaNo.Server;
using GalroLio.WinApi;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaNo
{
    /// <summary>
    /// Класс, управляющий НАД со стороны REMOTING
    /// </summary>
    public class UnattendedAccess : ISioServiceEventsHandler, IServerUaEventsHandler
    {
        /// <summary>
        /// A transition runs from OnTransitionProcessStarted until OnAppStartCompleted. The two
        /// events below let a later request wait for that transition and for the connection
        /// handshake after it.
        /// </summary>
        const string ClsName = "UnattendedAccess";

        private static UnattendedAccess _instance;

        private SioService _sioService;

        private string _selectedUserName; //  в случае определения активного пользователя - имя без домена

        private LoggedOnUser _loggedOnUserWithRaInConnection;

        private CancellationTokenSource _appProcessControlCancellation;

        private ManualResetEvent _appStartCompletedEvent;

        private ManualResetEvent _inConnectionHandshakeCompletedEvent;

        private UnattendedAccessDisconnect.Mode _defaultDisconnectMode = UnattendedAccessDisconnect.Mode.None;

        private readonly object _transitionProcessControlLocker = new();

        private delegate string GenerateShellCommandDelegate();

        #region Construction

        private UnattendedAccess()
        {
        }

        public static UnattendedAccess Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new UnattendedAccess();
                return _instance;
            }
        }

        /// <summary>
        /// Registration runs on its own thread, so the service start call returns without waiting
        /// for the server.
        /// </summary>
        public void OnStart()
        {
            new Thread(() =>
            {
                ConditionalStart();
            }).Start();
        }

        #endregion

        #region appSettingsHandlers

        public void OnConfigChanged(RaConfigChanges configChanges)
        {
            // Switching access on or off, or a server change, needs a full teardown and
            // re-registration. A new RSA key only reinitialises encryption, and only while a
            // connection object exists.
            if (configChanges.UnattendedAccessEnabledChanged || configChanges.ServerReconnectionRequired)
            {
                Reconnect();
            }
            else if (_sioService != null && configChanges.RsaKeyUpdated)
            {
                RaRsaEncryptions.Instance.Init();
            }
        }

        public void OnHidChanged()
        {
            Reconnect();
        }

        /// <summary>
        /// Terminate runs unconditionally, so a disabled feature still drops its connection.
        /// ConditionalStart only registers again when access is enabled.
        /// </summary>
        private void Reconnect()
        {
            Terminate();
            ConditionalStart();
        }

        /// <summary>
        /// Windows always allows sleep. Elsewhere sleep is allowed only while the core server is
        /// not started.
        /// </summary>
        public bool EnterSleepModeEnabled()
        {
            if (OperatingSystem.IsWindows())
            {
                return true;
            }
            return !RaServer.Instance.CoreStarted;
        }

        public void OnEnterSleepMode()
        {
            _sioService?.SendClientDisconnect(false);
        }

        public void OnPowerResume()
        {
            _sioService?.OnPowerResume();
            // With no connection object, a fresh start is made. Otherwise it reconnects only when
            // there is no incoming connection and the core is idle, so a live session is not cut
            // by a resume.
            if (_sioService == null)
            {
                new Thread(() =>
                {
                    ConditionalStart();
                }).Start();
            }
            else
            {
                if (!_sioService.IncomingConnectionsExist && !RaServer.Instance.CoreStarted)
                {
                    Logger.Notice($"{ClsName}.OnPowerResume: reconnection is considered");

                    new Thread(() =>
                    {
                        ConditionalStart();
                    }).Start();
                }
            }
        }

        private bool Enabled => RaConfig.Instance.ServerConfig.UnattendedAccessEnabled;

        /// <summary>
        /// The default true tears down any existing connection before registering. ForceConfigure
        /// passes false to keep the current connection.
        /// </summary>
        private void ConditionalStart(bool forceReconnect = true)
        {
            if (Enabled)
            {
                InitSio(forceReconnect);
            }
        }

        // One start or teardown at a time: changes are handled on pool tasks, and two at once would each
        // make a connection, one of them left reconnecting with no owner.
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void InitSio(bool forceReconnect)
        {
            try
            {
                if (forceReconnect)
                {
                    TerminateSio(false);
                }
                // An existing connection object is reused, but registration is ensured on every
                // call.
                if (_sioService == null)
                {
                    _sioService = new SioService();
                    _sioService.SetEventsHandler(this);
                }
                _sioService.EnsureRegister();
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.InitSio", ex);
            }
        }

        #endregion

        #region serviceEventsHandler

        public void OnStop(bool shutdownContext)
        {
            Terminate(shutdownContext);
        }

        public void Terminate(bool shutdownContext = false)
        {
            TerminateSio(shutdownContext);
        }

        /// <summary>
        /// The disconnect goes out while the connection is still alive. The handler is then
        /// detached so teardown raises no events here.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void TerminateSio(bool shutdownContext = false)
        {
            try
            {
                if (_sioService != null)
                {
                    _sioService.SendClientDisconnect(shutdownContext);
                    _sioService.SetEventsHandler(null);
                    _sioService.Terminate();
                    _sioService.Dispose();
                    _sioService = null;
                }

                // Confirmed clients and sync objects are reset even when no connection object
                // existed.
                ConnectionsState.Instance.Unattended.ConfirmedClients.Clear();

                // Under the transition's lock, so a start that is ending sees the events either whole or gone.
                lock (_transitionProcessControlLocker)
                {
                    DisposeSyncObjects();
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.TerminateSio", ex);
            }
        }

        #endregion

        #region UnattendedAccessRequestHandler

        /// <summary>
        /// Names are null when no user is logged on. The index stays -1 unless an incoming
        /// connection exists and a helper runs in one of the sessions; the first such session wins.
        /// </summary>
        public void OnUnattendedAccessRequest(ServiceIncomingConnection incomingConnection, out List<string> loggedOnUserNames, out int loggedOnUserWithRaInConnectionIndex, out bool osAutoLogonMode)
        {
            string methodId = $"{ClsName}.OnUnattendedAccessRequest(" + incomingConnection.ClientId + ")";

            // Blocks up to 60 s for a previous app start and then up to 30 s for its handshake, so
            // a new request does not overlap a transition in progress.
            WaitForAppTransitionProcessesCompletion();

            CommonOsObjects.SysState.WakeupComputer(RaConfigStatic.ProductFamily);
            Logger.Notice(methodId + ": computer wakeup completed");

            StopWindowsSecuredScreenSaver();

            // Cleared so a user chosen for an earlier request is not reused. An empty name later
            // makes StartApplication run the switch-user handling.
            _selectedUserName = string.Empty;

            if (!OperatingSystem.IsWindows())
            {
                MacSdInstances.ConditionalDemandSessionSdAgents(true, out List<MacData> sdAgents);
            }

            var activeUsers = ServiceOsObjects.UnattendedAccess.GetActiveUsers(true);
            loggedOnUserWithRaInConnectionIndex = -1;
            _loggedOnUserWithRaInConnection.Clear();
            if (activeUsers.Count == 0)
            {
                loggedOnUserNames = null;
            }
            else
            {
                loggedOnUserNames = activeUsers.Select(item => item.Name).ToList();

                if (CommonOsObjects.Sync.IsSyncEventSet(ConnectionsState.InConnectionsExistEventName()))
                {
                    for (int i = 0; i < activeUsers.Count; i++)
                    {
                        string activeUserNameWithoutDomain = activeUsers[i].Name.GetUserNameWithoutDomain();
                        if (AppState.AppIsRunning(activeUsers[i].SessionId))
                        {
                            loggedOnUserWithRaInConnectionIndex = i;
                            _loggedOnUserWithRaInConnection.Update(activeUserNameWithoutDomain, activeUsers[i].SessionId);
                            break;
                        }
                    }
                }
            }
            osAutoLogonMode = CommonOsObjects.SysConfig.AutoLogonMode;
        }

        private void StopWindowsSecuredScreenSaver()
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            WinApiPowerState.StopSecuredScreenServerFromService((sessionId) =>
            {
                // Waits up to 7 s for the screen-saver stopper. Errors finding or waiting on the
                // process are ignored, since it may already have exited.
                int pid = RaCmdStarter.WinStart("stopScreenSaver", sessionId, false, false);
                if (pid > 0)
                {
                    try
                    {
                        Process.GetProcessById(pid).WaitForExit(7000);
                    }
                    catch
                    {
                    }
                }
            });
        }

        public RaUaErrorCode OnUnattendedAccessCredentials(bool commandLineMode, bool joinSessionMode, string userFullName, string password)
        {
            try
            {
                // A null or empty user takes the empty-user path. Any exception is reported as
                // InternalError.
                return string.IsNullOrEmpty(userFullName) ? OnUnattendedAccessCredentialsCheckEmptyUser(commandLineMode, joinSessionMode) : OnUnattendedAccessCredentialsCheckFilledUser(commandLineMode, joinSessionMode, userFullName, password);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.OnUnattendedAccessCredentials", ex);
                return RaUaErrorCode.InternalError;
            }
        }

        private RaUaErrorCode OnUnattendedAccessCredentialsCheckFilledUser(bool commandLineMode, bool joinSessionMode, string userFullName, string password)
        {
            var userNameWithoutDomain = userFullName.GetUserNameWithoutDomain();

            // While a helper with an incoming connection runs for one user, GUI requests for any
            // other user are refused. Names are compared without domain and ignoring case.
            if (!commandLineMode && _loggedOnUserWithRaInConnection.IsSet && !_loggedOnUserWithRaInConnection.Name.Equals(userNameWithoutDomain, StringComparison.CurrentCultureIgnoreCase))
            {
                return RaUaErrorCode.ProhibitedForActiveConnections;
            }

            // Joining without a password, or any GUI request while such a user is set, only needs
            // the user to be logged on. Here the full name, with domain, must match exactly. All
            // other cases validate the password.
            if (!commandLineMode && ((joinSessionMode && string.IsNullOrEmpty(password)) || _loggedOnUserWithRaInConnection.IsSet))
            {
                if (!ServiceOsObjects.UnattendedAccess.GetActiveUsers(true).Any(item => item.Name == userFullName))
                {
                    return RaUaErrorCode.JoinToSessionFailed;
                }
            }
            else if (!CommonOsObjects.SysState.ValidateUserCredentials(userFullName, password, true))
            {
                return RaUaErrorCode.AutoLogonError;
            }

            // Stored without the domain, the same form used when the session is evaluated.
            _selectedUserName = userNameWithoutDomain;

            return RaUaErrorCode.None;
        }

        private RaUaErrorCode OnUnattendedAccessCredentialsCheckEmptyUser(bool commandLineMode, bool joinSessionMode)
        {
            // Command-line mode needs explicit credentials, so an empty user is reported as
            // AutoLogonError.
            if (commandLineMode)
            {
                return RaUaErrorCode.AutoLogonError;
            }
            // Joining with no user picks the current active user. A non-join request leaves the
            // name empty.
            if (joinSessionMode)
            {
                _selectedUserName = ServiceOsObjects.UnattendedAccess.GetActiveUser(false).Name;
                if (string.IsNullOrEmpty(_selectedUserName))
                {
                    return RaUaErrorCode.JoinToSessionFailed;
                }
            }
            return RaUaErrorCode.None;
        }

        public bool CaseForceJoinSessionMode()
        {
            // Joining is forced only in boot-restore mode while a helper process exists.
            return HardwareId.IsBootRestoreMode && CommonRaOsObjects.RaApp.FindAppProcess() != 0;
        }

        public void OnUnattendedAccessConfirmed(string clientId, bool joinSessionMode)
        {
            // Marks the transition first, so a concurrent request's wait blocks until this one
            // completes.
            OnTransitionProcessStarted();

            ConnectionsState.Instance.Unattended.ConfirmedClients.Add(clientId);

            // The helper already runs with a connection for the same user, and the app has not
            // registered the server. Success is reported at once with no restart, which also ends
            // the transition.
            if (!ConnectionsState.Instance.IsSetServerRegisteredByAppEvent()
                && _loggedOnUserWithRaInConnection.IsSet
                && _loggedOnUserWithRaInConnection.Name == _selectedUserName
                && AppState.AppIsRunning(_loggedOnUserWithRaInConnection.SessionId)
            )
            {
                SendAppStartResult(true, RaUaErrorCode.None, true);
                return;
            }

            new Thread(() =>
            {
                StartApplication(clientId, joinSessionMode);
            }).Start();
        }

        private void StartApplication(string clientId, bool joinSessionMode)
        {
            try
            {
                string methodId = $"{ClsName}.StartApplication" + "(" + clientId + ")";
                Logger.Notice($"{methodId}, join={joinSessionMode}");

                // Joining keeps the user's session as it is (None). Other requests resolve a mode
                // that ProcessDisconnectModeMacOs may use later.
                InitDefaultDisconnectMode(joinSessionMode);

                // Only does something when no user was selected by the credential step.
                if (!ProcessSwitchUserCase(out bool userFastSwitched))
                {
                    Logger.Notice($"{methodId}: {RaUaErrorCode.AppRestartFailed}");
                    SendAppStartResult(false, RaUaErrorCode.AppRestartFailed, true);
                    return;
                }

                Logger.Notice(methodId + ": switch user case processed");

                int sessionId = ServiceOsObjects.UnattendedAccess.EvaluateSession(_selectedUserName, out bool onSecureDesktop, out string evaluateSessionErrorDetails);
                // A negative id means no session fits the selected user.
                if (sessionId < 0)
                {
                    Logger.Notice($"{methodId}: {RaUaErrorCode.SessionNotFound}, {evaluateSessionErrorDetails}");
                    SendAppStartResult(false, RaUaErrorCode.SessionNotFound, true);
                    return;
                }

                Logger.Notice($"{methodId}: session evaluated, id={sessionId}");

                Process validAppProcess = null;
                if (joinSessionMode)
                {
                    validAppProcess = ServiceOsObjects.UnattendedAccess.FindValidAppProcess(sessionId);
                }

                // Without a reusable process, which is always the case when not joining, every
                // helper instance is closed. CloseApplication catches its own exceptions, so the
                // flag is always cleared again.
                if (validAppProcess == null)
                {
                    RaServer.Instance.AppForcedCloseInProgress = true;
                    bool appClosed = CloseApplication();
                    RaServer.Instance.AppForcedCloseInProgress = false;

                    if (!appClosed)
                    {
                        Logger.Notice($"{methodId}: {RaUaErrorCode.CloseRunningInstances}");
                        SendAppStartResult(false, RaUaErrorCode.CloseRunningInstances, true);
                        return;
                    }

                    Logger.Notice(methodId + ": running instances closed");
                }

                // Created unstarted. On Windows it starts at once, in parallel with the core.
                // Elsewhere it starts only after the server registers.
                var startAppTask = new Task<int>(() =>
                {
                    if (validAppProcess != null)
                    {
                        Logger.Notice(methodId + ": valid running process found");
                        ExternalRequests.Generate(validAppProcess.Id, ExternalRequestType.UaRegistrationSuccess);
                        return validAppProcess.Id;
                    }

                    if (!ServiceOsObjects.UnattendedAccess.AppStartRequired(onSecureDesktop))
                    {
                        // 0 means no helper start is needed in this case.
                        return 0;
                    }

                    var appStarter = new AppStarter();
                    int pid = appStarter.ConditionalStart(onSecureDesktop, sessionId, false);
                    if (pid > 0)
                    {
                        // Watches the new process so an early exit ends the transition as a
                        // failure.
                        StartApplicationProcessControl(pid);
                    }

                    return pid;
                });

                if (OperatingSystem.IsWindows())
                {
                    startAppTask.Start();
                }

                Task.Run(() =>
                {
                    RaServer.Instance.CoreStartInternal(sessionId, onSecureDesktop, true);

                    var uaErrorCode = RaUaErrorCode.None;
                    bool regServerResult;
                    if (RaServer.Instance.WaitForRegistration(out regServerResult, out bool innerCloseCondition))
                    {
                        Logger.Notice($"{methodId}: app server registered result={regServerResult}");
                        if (!regServerResult)
                        {
                            uaErrorCode = innerCloseCondition ? RaUaErrorCode.RegisterServerInner : RaUaErrorCode.RegisterServer;
                        }
                    }
                    else
                    {
                        Logger.Notice($"{methodId}: {RaUaErrorCode.WaitForRegistrationTimeout}");
                        uaErrorCode = RaUaErrorCode.WaitForRegistrationTimeout;
                    }

                    // The transition is not completed here. The continuation completes it once the
                    // helper start has also finished.
                    SendAppStartResult(clientId, regServerResult, uaErrorCode, false);

                    if (!regServerResult)
                    {
                        // Disposed on its own task so the continuation is not held up by the
                        // teardown.
                        Task.Run(() =>
                        {
                            RaServer.Instance.CoreDisposeInternal("wait for registration failed");
                        });
                    }

                    return regServerResult;
                }).ContinueWith(regServerTask =>
                {
                    bool regServerResult = false;
                    try
                    {
                        if (regServerTask.IsFaulted)
                        {
                            Logger.Error($"{methodId}: core start", regServerTask.Exception);
                            SendAppStartResult(clientId, false, RaUaErrorCode.InternalError, false);
                        }
                        else
                        {
                            regServerResult = regServerTask.Result;
                        }

                        // Off Windows, a failed registration means the helper task is never started
                        // and not waited on.
                        if (!OperatingSystem.IsWindows())
                        {
                            if (regServerResult)
                            {
                                startAppTask.Start();
                                startAppTask.Wait();
                            }
                        }
                        else
                        {
                            startAppTask.Wait();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error($"{methodId}: app start", ex);
                    }

                    // The transition result is the registration result, not whether a helper
                    // process was started.
                    OnAppStartCompleted(regServerResult);
                });

            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.StartApplication", ex);
                // Any exception reports failure and ends the transition, so waiters are released.
                SendAppStartResult(false, RaUaErrorCode.InternalError, true);
            }
        }

        private void SendAppStartResult(bool result, RaUaErrorCode errorCode, bool transitionProcessCompleted)
        {
            _sioService?.SendUnattendedAccessStartResult(result, errorCode);
            if (transitionProcessCompleted)
            {
                OnAppStartCompleted(result);
            }
        }

        private void SendAppStartResult(string clientId, bool result, RaUaErrorCode errorCode, bool transitionProcessCompleted)
        {
            _sioService?.SendUnattendedAccessStartResult(clientId, result, errorCode);
            if (transitionProcessCompleted)
            {
                OnAppStartCompleted(result);
            }
        }

        public void RestartApplication(bool onSecureDesktop, int dstSessionId)
        {
            if (!ServiceOsObjects.UnattendedAccess.AppStartRequired(onSecureDesktop))
            {
                return;
            }

            // A null event means no transition has ever started, so the restart goes ahead.
            if (_appStartCompletedEvent != null)
            {
                if (!_appStartCompletedEvent.WaitOne(0))
                {
                    // App start already not completed - no need in processing the request
                    return;
                }
            }

            OnTransitionProcessStarted();
            try
            {
                var appStarter = new AppStarter();
                int pid = appStarter.Restart(onSecureDesktop, dstSessionId);
                // Success means a positive process id.
                OnAppStartCompleted(pid > 0);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.RestartApplication", ex);
                OnAppStartCompleted(false);
            }
        }

        public void EnsureApplicationStart(bool onSecureDesktop, int dstSessionId)
        {
            if (AppState.AppIsRunning(dstSessionId))
            {
                return;
            }

            RestartApplication(onSecureDesktop, dstSessionId);
        }

        private bool CloseApplication()
        {
            try
            {
                return CommonRaOsObjects.RaApp.CloseAppProcesses();
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.CloseApplication", ex);
                return false;
            }
        }

        public void SendServerDisconnectCommand()
        {
            _sioService?.SendServerDisconnectCommand();
        }

        #endregion

        #region disconnectController

        private bool ProcessSwitchUserCase(out bool executed)
        {
            executed = false;

            // A selected user means the credentials already chose the target, so no switch is done
            // and executed stays false.
            if (!string.IsNullOrEmpty(_selectedUserName))
            {
                return true;
            }
            return ServiceOsObjects.UnattendedAccess.ProcessSwitchUserCase(out executed);
        }

        private void InitDefaultDisconnectMode(bool joinSessionMode)
        {
            _defaultDisconnectMode = UnattendedAccessDisconnect.Mode.None;

            if (joinSessionMode)
            {
                return;
            }

            _defaultDisconnectMode = ServiceOsObjects.UnattendedAccess.ResolveDisconnectMode();
        }

        public UnattendedAccessDisconnect.Mode GetDefaultDisconnectMode()
        {
            return _defaultDisconnectMode;
        }

        #endregion

        #region UnattendedAccessManagedByMbsHandler

        /// <summary>
        /// Registers an invoke token for the provider config before the shell command is built from
        /// args. With null args no token is added, and OnMbsLikeAccessRequest reports InternalError
        /// unless incoming connections are disabled.
        /// </summary>
        public MbsAccessResponse MbsAccessRequest(AccessRequestArgs args)
        {
            if (args != null)
            {
                args.ProviderInfo.InvokeToken = ConnectionsState.Instance.Unattended.MsInvokeTokens.AddNew(args.ProviderInfo.Config);
            }

            GenerateShellCommandDelegate generateShellCommandDelegate = () =>
            {
                return StartWithSpecifiedServer.Instance.GenerateManagedShellCommand(args);
            };

            return OnMbsLikeAccessRequest(true, args, generateShellCommandDelegate, "MbsAccessRequest");
        }

        public MbsAccessResponse RaManagedSystemRequest(AccessRequestArgs args)
        {
            if (args != null)
            {
                args.ProviderInfo.InvokeToken = ConnectionsState.Instance.Unattended.MsInvokeTokens.AddNew(args.ProviderInfo.Config);
            }

            GenerateShellCommandDelegate generateShellCommandDelegate = () =>
            {
                return StartWithSpecifiedServer.Instance.GenerateManagedShellCommand(args);
            };

            return OnMbsLikeAccessRequest(false, args, generateShellCommandDelegate, "RaManagedSystemRequest");
        }

        private MbsAccessResponse OnMbsLikeAccessRequest(bool isMbsButRaManagedSystem, AccessRequestArgs args, GenerateShellCommandDelegate generateShellCommandDelegate, string callerProcName)
        {
            Logger.Notice($"{ClsName}.{callerProcName}");

            // Keys are reset only when fully idle. That means no helper process, no confirmed
            // clients, a connection object with no incoming connection, and an expired
            // regeneration timeout.
            if (CommonRaOsObjects.RaApp.FindAppProcess() == 0
                && ConnectionsState.Instance.Unattended.ConfirmedClients.Count == 0
                && _sioService is { IncomingConnection: null }
                && RaRsaEncryptions.Instance.RegenerationTimeoutExpired(true))
            {
                RaRsaEncryptions.Instance.Reset(true);
            }

            var response = new MbsAccessResponse();
            try
            {
                if (RaConfig.Instance.ServerConfig.PreventIncomingConnection)
                {
                    response.ErrorCode = MbsAccessErrorCodes.InConnectionsDisabled;
                }
                else
                {
                    // Encryption is forced for MBS requests, and for any request while unattended
                    // access is disabled.
                    ForceConfigure((isMbsButRaManagedSystem || !RaConfig.Instance.ServerConfig.UnattendedAccessEnabled), args.CommandLineMode.IsSet);
                    response.ShellCommand = generateShellCommandDelegate();
                    ServiceState.Instance.LastManagedAccessRequestTime = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.{callerProcName}", ex);

                // The exception message is returned to the caller in ErrorDetails.
                response.ErrorCode = MbsAccessErrorCodes.InternalError;
                response.ErrorDetails = ex.Message;
            }
            return response;
        }

        private void ForceConfigure(bool forceEncrypted, bool configCommandLine)
        {
            // True means the configuration changed. The helper must close (a failure throws,
            // giving InternalError upstream), then the config is saved and a full reconnect
            // follows. Otherwise the current connection is kept and only registration is ensured.
            if (RaConfig.Instance.ServerConfig.ConfigureUnattendedAccess(forceEncrypted, true, configCommandLine))
            {
                Logger.Notice($"{ClsName}.ForceConfigure: encrypted={RaConfig.Instance.ServerConfig.IsEncryptionRequired}, commandLine={configCommandLine}");
                if (!CloseApplication())
                {
                    throw new Exception("Close running application failed");
                }

                RaConfig.Instance.Save();
                ConditionalStart();
            }
            else
            {
                InitSio(false);
            }
        }

        #endregion

        #region UnattendedAccessManageHandler

        public string GetConnectionInfo()
        {
            return _sioService?.IncomingConnection != null ? _sioService.IncomingConnection.BriefInfo : string.Empty;
        }

        public void TerminateIncomingConnection()
        {
            _sioService?.SendClientDisconnect(false);
        }

        #endregion

        #region TransitionProcessControl

        /// <summary>
        /// Under the lock, the event is left unset, so waiters block until OnAppStartCompleted sets
        /// it.
        /// </summary>
        private void OnTransitionProcessStarted()
        {
            lock (_transitionProcessControlLocker)
            {
                Logger.Notice($"{ClsName}.OnTransitionProcessStarted");

                try
                {
                    if (_appStartCompletedEvent == null)
                    {
                        _appStartCompletedEvent = new ManualResetEvent(false);
                    }
                    else
                    {
                        _appStartCompletedEvent.Reset();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"{ClsName}.OnTransitionProcessStarted", ex);
                }
            }
        }

        /// <summary>
        /// Polls every 100 ms. A process exit reports failure, and OnAppStartFailure cancels the
        /// token, which ends the loop. Exceptions end polling silently, and the token is then
        /// disposed and cleared.
        /// </summary>
        public void StartApplicationProcessControl(int processIdToControl)
        {
            Task.Run(() =>
            {
                try
                {
                    _appProcessControlCancellation = new CancellationTokenSource();
                    do
                    {
                        if (!processIdToControl.IsRunning())
                        {
                            Logger.Notice($"{ClsName}.StartedAppConnectionControl: shutdown detected for processId {processIdToControl}");
                            OnAppStartCompleted(false);
                        }
                        CommonOsObjects.Kernel.DelayTask(100).Wait();
                    }
                    while (_appProcessControlCancellation is { IsCancellationRequested: false });
                }
                catch
                {
                }

                if (_appProcessControlCancellation != null)
                {
                    try
                    {
                        _appProcessControlCancellation.Dispose();
                    }
                    catch
                    {
                    }
                    _appProcessControlCancellation = null;
                }
            });
        }

        private void OnAppStartCompleted(bool result)
        {
            lock (_transitionProcessControlLocker)
            {
                string methodId = $"{ClsName}.OnAppStartCompleted({result})";
                Logger.Notice(methodId);

                // With no event, no transition is being tracked (for example after TerminateSio),
                // so the result is ignored.
                if (_appStartCompletedEvent == null)
                {
                    return;
                }

                if (result)
                {
                    OnAppStartSuccess();
                }
                else
                {
                    OnAppStartFailure();
                }
            }
        }

        private void OnAppStartFailure()
        {
            try
            {
                _appProcessControlCancellation?.Cancel();

                // If an incoming connection already exists, the core and helper are kept.
                // Otherwise both are torn down.
                bool innerConnectionEstablished = CommonOsObjects.Sync.IsSyncEventSet(ConnectionsState.InConnectionsExistEventName());
                if (!innerConnectionEstablished)
                {
                    RaServer.Instance.CoreDisposeInternal("unattended access request not completed");
                    CommonRaOsObjects.RaApp.CloseAppProcesses();
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.OnAppStartFailure", e);
            }

            // Both events are set even after an error, so waiting requests are released.
            _appStartCompletedEvent?.Set();
            _inConnectionHandshakeCompletedEvent?.Set();
        }

        /// <summary>
        /// The handshake event is reset before the wait starts. The process watcher is cancelled
        /// because the start succeeded.
        /// </summary>
        private void OnAppStartSuccess()
        {
            if (_inConnectionHandshakeCompletedEvent == null)
            {
                _inConnectionHandshakeCompletedEvent = new ManualResetEvent(false);
            }
            else
            {
                _inConnectionHandshakeCompletedEvent.Reset();
            }

            _appProcessControlCancellation?.Cancel();

            Task.Run(() =>
            {
                try
                {
                    bool innerConnectionEstablished = false;
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    do
                    {
                        // Ends early when the handshake event was set elsewhere (declined or
                        // failed) or was disposed.
                        if (_inConnectionHandshakeCompletedEvent == null || _inConnectionHandshakeCompletedEvent.WaitOne(1))
                        {
                            break;
                        }
                        // Seconds is the 0–59 component of the elapsed time. With waits of up to
                        // 250 ms per pass, this first becomes true at about 31 s.
                        if (sw.Elapsed.Seconds > 30)
                        {
                            break;
                        }

                        innerConnectionEstablished = CommonOsObjects.Sync.SyncEventWait(ConnectionsState.InConnectionsExistEventName(), 250);
                    }
                    while (!innerConnectionEstablished);
                    sw.Stop();

                    // Set whatever the outcome, so the next request's wait ends.
                    _inConnectionHandshakeCompletedEvent?.Set();

                    Logger.Notice($"{ClsName}.OnAppStartSuccess, wait for connection result={innerConnectionEstablished}");
                }
                catch (Exception e)
                {
                    Logger.Error($"{ClsName}.OnAppStartSuccess", e);
                }
            });

            // The event cannot be null here: OnAppStartCompleted checked it under the lock before
            // calling this method.
            _appStartCompletedEvent.Set();
        }

        public void OnIncomingConnectionDeclined()
        {
            // A declined connection ends the handshake wait early.
            _inConnectionHandshakeCompletedEvent?.Set();
        }

        private void WaitForAppTransitionProcessesCompletion()
        {
            // In the worst case the two waits add up to 90 s. A timeout is only logged; the
            // request proceeds anyway.
            const int appStartCompletedWaitTimeoutMs = 60000;
            const int inConnectionHandshakeCompletedWaitTimeoutMs = 30000;
            Logger.Notice($"WaitForAppTransitionProcessesCompletion");
            if (_appStartCompletedEvent != null)
            {
                Logger.Notice($"Wait for appStartCompletedEvent: {_appStartCompletedEvent.WaitOne(appStartCompletedWaitTimeoutMs)}");
            }
            if (_inConnectionHandshakeCompletedEvent != null)
            {
                Logger.Notice($"Wait for inConnectionHandshakeCompletedEvent: {_inConnectionHandshakeCompletedEvent.WaitOne(inConnectionHandshakeCompletedWaitTimeoutMs)}");
            }
        }

        private void DisposeSyncObjects()
        {
            if (_appStartCompletedEvent != null)
            {
                try
                {
                    _appStartCompletedEvent.Close();
                }
                catch
                {
                }
                // Once this is cleared, later OnAppStartCompleted calls return without acting.
                _appStartCompletedEvent = null;
            }

            if (_inConnectionHandshakeCompletedEvent != null)
            {
                try
                {
                    _inConnectionHandshakeCompletedEvent.Close();
                }
                catch
                {
                }
                _inConnectionHandshakeCompletedEvent = null;
            }

            // Cancelling stops the watcher loop, which then disposes the token itself.
            if (_appProcessControlCancellation is { IsCancellationRequested: false })
            {
                _appProcessControlCancellation.Cancel();
            }
        }

        #endregion

        #region MacOS

        public void ProcessDisconnectModeMacOs()
        {
            var disconnectMode = RaConfig.Instance.ServerConfig.UnattendedAccessDisconnectConfig.Mode;
            // An undefined configured mode falls back to the one resolved at the last app start.
            // None leaves the session untouched.
            if (disconnectMode == UnattendedAccessDisconnect.Mode.Undefined)
            {
                disconnectMode = GetDefaultDisconnectMode();
            }
            Logger.Notice($"{ClsName}.ProcessDisconnectMode({disconnectMode})");
            if (disconnectMode == UnattendedAccessDisconnect.Mode.None)
            {
                return;
            }
            ServiceOsObjects.UnattendedAccess.ProcessSwitchUserCase(out _);
        }
        #endregion
    }
}
