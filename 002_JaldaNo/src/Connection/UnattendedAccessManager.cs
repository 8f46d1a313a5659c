using System.Diagnostics;

using Abstractions;

using a;
using b;
using C;

using GalroLio.Common;
using GalroLio.CorpServices;
using JaldaNo;

using E;
using e;
using F;
using f;
using G;
using g;
using h;

using Common = global::GalroLio.Common;

namespace Connection
{
    /// <summary>
    /// Handles unattended access requests
    /// </summary>
    public class UnattendedAccessManager : ITransferParser, ILevelControl
    {
        private const string Name = "UnattendedAccess";

        /// <summary>
        /// Single shared instance; created lazily on first access with no lock, so two threads
        /// racing on the first call could each build one.
        /// </summary>
        private static UnattendedAccessManager instance;

        private SioService2 sio;

        private string sessionUserName;

        private PendingRequest activeUser;

        private CancellationTokenSource connectionControlCts;

        /// <summary>
        /// Unsignalled while an application start or restart is in progress; set when the start
        /// finishes, whether it succeeded or failed.
        /// </summary>
        private ManualResetEvent appStartCompletedEvent;

        /// <summary>
        /// Unsignalled while waiting for the first connection after a successful start; set when it
        /// completes, times out or fails.
        /// </summary>
        private ManualResetEvent inConnectionHandshakeCompletedEvent;

        private Common.UnattendedAccessDisconnect.Mode disconnectMode = Common.UnattendedAccessDisconnect.Mode.Disable;

        private readonly object syncRoot = new object();

        private UnattendedAccessManager()
        {
        }

        public static UnattendedAccessManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UnattendedAccessManager();
                }

                return instance;
            }
        }

        public void StartAsync()
        {
            new Thread(LogonUserActivity).Start();
        }

        /// <summary>
        /// A change to either of the first two flags rebuilds the connection from scratch;
        /// otherwise the third flag, with a live service, only triggers a connection refresh.
        /// </summary>
        public void HandleStatus(ConfigChangeEventArgs screenShareState)
        {
            if (screenShareState.adr || screenShareState.adp)
            {
                Reinitialize();
                return;
            }

            if (sio != null && screenShareState.adS)
            {
                ConnectionManager.A().b();
            }
        }

        public void Restart()
        {
            Reinitialize();
        }
        
        private void Reinitialize()
        {
            Terminate(false);
            InitializeIfEnabled(true);
        }

        public bool CanRunUnattended()
        {
            if (OperatingSystem.IsWindows())
            {
                return true;
            }

            // Outside Windows, unattended mode is refused while the agent state reports true.
            return (!AgentState.g().v());
        }

        public void DisconnectClient()
        {
            sio?.SendClientDisconnect(false);
        }

        /// <summary>
        /// Any reconnect loop is stopped first, so a rebuild does not compete with one left from
        /// before suspend.
        /// </summary>
        public void OnPowerResume()
        {
            sio?.StopReconnecting();

            if (sio == null)
            {
                // No service exists yet, so set it up on a new thread and keep the resume callback
                // from blocking.
                new Thread(ResumeInitialize).Start();
            }
            else if (!sio.HasClients() && !AgentState.g().v())
            {
                Log.Info($"{Name}.OnPowerResume: reconnection is considered");
                new Thread(OnResumeFromSuspend).Start();
            }
        }

        private bool IsUnattendedAccessEnabled => RaConfig.Instance.ServerConfig.UnattendedAccessEnabled;


        private void InitializeIfEnabled(bool createServer = true)
        {
            if (IsUnattendedAccessEnabled)
            {
                InitSio(createServer);
            }
        }

        /// <summary>
        /// When createSio is true, any existing service is torn down and a new one is built; when
        /// false, the current one is reused. Errors are only logged.
        /// </summary>
        private void InitSio(bool createSio)
        {
            try
            {
                if (createSio)
                {
                    TerminateSio();
                }

                if (sio == null)
                {
                    sio = new SioService2();
                    sio.SetUnattendedAccess(this);
                }
                
                sio.EnsureRegister();
            }
            catch (Exception e)
            {
                Log.Trace($"{Name}.InitSio", e);
            }
        }

        public void Shutdown(bool cleanup)
        {
            Terminate(cleanup);
        }

        public void Terminate(bool cleanup = false)
        {
            TerminateSio(cleanup);
        }

        /// <summary>
        /// Order matters: clients are told to disconnect while the service still knows this
        /// manager, and the callback is detached before Stop and Dispose. Then pending commands are
        /// cleared and the wait events closed.
        /// </summary>
        private void TerminateSio(bool cleanup = false)
        {
            try
            {
                if (sio != null)
                {
                    sio.SendClientDisconnect(cleanup);
                    sio.SetUnattendedAccess(null);
                    sio.Stop();
                    sio.Dispose();
                    sio = null;
                }

                AppState.A().aiC.aid.Clear();

                CloseEvents();
            }
            catch (Exception e)
            {
                Log.Trace($"{Name}.TerminateSio", e);
            }
        }

        /// <summary>
        /// Blocks until any earlier start or handshake is done (up to 60 s plus 30 s), then reports
        /// the session users. activeUserIndex stays -1 and userNames is null when there are none.
        /// </summary>
        public void ParseRequest(ClientSession request, out List<string> userNames, out int activeUserIndex, out bool systemTracking)
        {
            var info = $"{Name}.OnUnattendedAccessRequest({request.ClientName})";
            WaitForAppTransitionProcessesCompletion();

            ActivityMonitor.c().A(RaConfigStatic.ProductFamily);
            Log.Info($"{info}: computer wakeup completed");

            RegisterScreenSaverStop();

            sessionUserName = string.Empty;

            List<PendingRequest> userNameList;
            if (!OperatingSystem.IsWindows())
            {
                // The result is not used; on non-Windows the call runs only for its side effects
                // before sessions are listed.
                SecurityHelper.A(true, out List<SessionManager.SessionRecord> tossedUserSessionNameList);
            }
			
			userNameList = PlatformFactory.GetUnattendedAccess().A(true);

            activeUserIndex = -1;
            // Active user is reset on every request, so a user from an earlier request never
            // carries over.
            activeUser.Clear();

            if (userNameList.Count == 0)
            {
                userNames = null;
            }
            else
            {
                userNames = userNameList.Select(x => x.Text).ToList();

                if (ActivityMonitor.B().B(AppState.a()))
                {
                    // The first user in list order that passes the process filter becomes the
                    // active user; later matches are ignored.
                    for (var i = 0; i < userNameList.Count; i++)
                    {
                        var unescaped = UserNameResolver.D(userNameList[i].Text);

                        if (!ProcessFilter.A(userNameList[i].Code))
                        {
                            continue;
                        }

                        activeUserIndex = i;
                        activeUser.Set(unescaped, userNameList[i].Code);
                        break;
                    }
                }
            }

            systemTracking = ActivityMonitor.b().A();
        }

        private void RegisterScreenSaverStop()
        {
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            ScreenSaverHook.A(StopScreenSaver);
        }

        /// <summary>
        /// Waits at most 7 s for the helper process. A non-positive id means the launch failed, and
        /// a process that has already exited is ignored.
        /// </summary>
        private static void StopScreenSaver(uint n)
        {
            var innerprocessId = ProcessLauncher.A("stopScreenSaver", n, false, false);
            if (innerprocessId <= 0) return;

            try
            {
                var proc = Process.GetProcessById(innerprocessId);
                proc.WaitForExit(7000);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Validates unattended access credentials
        /// </summary>
        /// <param name="reconnectUaSession">used for reconnect session</param>
        public RaUaErrorCode ResolveErrorCode(bool reconnectUaSession, bool configCommandLine, string uaSessionUserName, string encryptedPassword)
        {
            try
            {
                return string.IsNullOrEmpty(uaSessionUserName)
                    ? ResolveWithoutUser(reconnectUaSession, configCommandLine)
                    : ResolveUserCredentials(reconnectUaSession, configCommandLine, uaSessionUserName, encryptedPassword);
            }
            catch (Exception e)
            {
                Log.Trace($"{Name}.OnUnattendedAccessCredentials", e);

                return RaUaErrorCode.InternalError;
            }
        }

        /// <summary>
        /// Outside reconnects, a session can satisfy the request without a password when another
        /// user is already logged in, or in command-line mode with an empty password. Every other
        /// case needs a successful credential check.
        /// </summary>
        private RaUaErrorCode ResolveUserCredentials(bool reconnectUaSession, bool configCommandLine, string uaSessionUserName, string encryptedPassword)
        {
            var userName = UserNameResolver.D(uaSessionUserName);

            if (!reconnectUaSession)
            {
                // A different user already holds the active session (names compared without case),
                // so the request is refused.
                if (activeUser.HasValue() && !activeUser.Text.Equals(userName, StringComparison.CurrentCultureIgnoreCase))
                {
                    // this is unattended access session request
                    // but some user is already logged in
                    return RaUaErrorCode.LoggedIn;
                }

                // && binds tighter than ||: (commandLine AND no password) OR an active user
                // exists.
                var sessionRequired = configCommandLine
                                        && string.IsNullOrEmpty(encryptedPassword)
                                        || activeUser.HasValue();

                if (sessionRequired)
                {
                    var sessionUserNames = PlatformFactory.GetUnattendedAccess().A(true);

                    // Checks the raw name here, while the unescaped name is the one stored below.
                    if (sessionUserNames.All(x => x.Text != uaSessionUserName))
                    {
                        return RaUaErrorCode.NoSession;
                    }

                    sessionUserName = userName;

                    return RaUaErrorCode.Success;
                }
            }

            if (!ActivityMonitor.c().A(uaSessionUserName, encryptedPassword, true))
            {
                return RaUaErrorCode.UserAuthenticationFailed;
            }

            sessionUserName = userName;

            return RaUaErrorCode.Success;
        }

        /// <summary>
        /// With no user name, a reconnect always fails. In command-line mode the session user must
        /// be resolvable, or NoSession is returned.
        /// </summary>
        private RaUaErrorCode ResolveWithoutUser(bool reconnectUaSession, bool configCommandLine)
        {
            if (reconnectUaSession)
            {
                return RaUaErrorCode.UserAuthenticationFailed;
            }

            if (configCommandLine)
            {
                sessionUserName = PlatformFactory.GetUnattendedAccess().a(false).Text;

                if (string.IsNullOrEmpty(sessionUserName))
                {
                    return RaUaErrorCode.NoSession;
                }
            }

            return RaUaErrorCode.Success;
        }

        public bool IsConnected()
        {
            return HardwareId.IsBootRestoreMode && AppProcessManager.A().A(0) != 0;
        }

        /// <summary>
        /// Shortcut: if the active session user is already the requested one and its process passes
        /// the filter, start is reported as successful without launching anything.
        /// </summary>
        public void NotifyStatus(string command, bool join)
        {
            // The start event is reset before any work, so concurrent requests wait in
            // WaitForAppTransitionProcessesCompletion.
            OnTransitionProcessStarted();

            AppState.A().aiC.aid.Add(command);

            if (!AppState.A().D() && activeUser.HasValue()
                && activeUser.Text == sessionUserName
                && ProcessFilter.A(activeUser.Code))
            {
                CompleteStart(true, RaUaErrorCode.Success, true);
                return;
            }

            new Thread(() => StartApplication(command, join)).Start();
        }

        /// <summary>
        /// Starts remote access/control target application
        /// </summary>
        /// <param name="join">true: join an existing application instance</param>
        private void StartApplication(string command, bool join)
        {
            var info = $"{Name}.StartApplication({command})";

            try
            {
                Log.Info($"{info}, join={join}");

                UpdateDisconnectMode(join);

                if (!ResolveSwitchUser(out var switchUser))
                {
                    Log.Info($"{info}: {RaUaErrorCode.UnexpectedSessionRemoved}");
                    CompleteStart(false, RaUaErrorCode.UnexpectedSessionRemoved, true);
                    return;
                }

                Log.Info(info + ": switch user case processed");

                var sessionId = PlatformFactory.GetUnattendedAccess().A(sessionUserName, out bool allowJoin, out string platformError);
                if (sessionId < 0)
                {
                    Log.Info($"{info}: {RaUaErrorCode.SessionNotFound}, {platformError}");
                    CompleteStart(false, RaUaErrorCode.SessionNotFound, true);
                    return;
                }

                Log.Info($"{info}: session evaluated, id={sessionId}");

                // Joining reuses a process in the target session; when none is found, every
                // running instance is closed before a fresh launch.
                Process usingProcess = join ? PlatformFactory.GetUnattendedAccess().A(sessionId) : null;

                if (usingProcess == null)
                {
                    // The flag stays raised only while closing, so other code can tell a
                    // deliberate close from an unexpected exit.
                    AgentState.g().BAA = true;
                    var closed = CloseApplication();
                    AgentState.g().BAA = false;
                    if (!closed)
                    {
                        Log.Info($"{info}: {RaUaErrorCode.CloseProcessFailed}");
                        CompleteStart(false, RaUaErrorCode.CloseProcessFailed, true);
                        return;
                    }

                    Log.Info(info + ": running instances closed");
                }

                int LaunchOrAttach()
                {
                    if (usingProcess != null)
                    {
                        Log.Info(info + ": valid running process found");
                        AppUpdater.A(usingProcess.Id, (ExternalRequestType)9, null);
                        return usingProcess.Id;
                    }

                    if (!PlatformFactory.GetUnattendedAccess().B(allowJoin))
                    {
                        return 0;
                    }

                    var n = new AppStarter().ConditionalStart(allowJoin, sessionId, false, SysCmdApplication.None);
                    if (n > 0)
                    {
                        StartConnectionControl(n);
                    }

                    return n;
                }

                // The task is created cold. On Windows it launches alongside registration;
                // elsewhere it starts only after registration succeeds.
                var startTask = new Task<int>(LaunchOrAttach);

                if (OperatingSystem.IsWindows())
                {
                    startTask.Start();
                }

                Task.Run(() =>
                {
                    AgentState.g().A(sessionId, allowJoin, true);
                    var UaRegisterResult = RaUaErrorCode.Success;
                    if (AgentState.g().A(out var ret, out var deServerRegistered))
                    {
                        Log.Info($"{info}: app server registered result={ret}");

                        if (!ret)
                        {
                            UaRegisterResult = deServerRegistered
                                                ? RaUaErrorCode.UaServerRegistrationTimeOut
                                                : RaUaErrorCode.UaRegisterAttemptMaxExceeded;
                        }
                    }
                    else
                    {
                        Log.Info($"{info}: {RaUaErrorCode.AppServerRegistrationFailed}");
                        UaRegisterResult = RaUaErrorCode.AppServerRegistrationFailed;
                    }

                    // terminate is false: the continuation below calls OnAppStartCompleted once
                    // the launch task has finished.
                    CompleteStart(command, ret, UaRegisterResult, false);

                    if (!ret)
                    {
                        Task.Run(() =>
                        {
                            AgentState.g().b("wait for registration failed");
                        });
                    }

                    return ret;
                })
                    .ContinueWith((task) =>
                    {
                        bool ret = false;
                        try
                        {
                            if (task.IsFaulted)
                            {
                                Log.Trace($"{Name}.StartApplication", task.Exception);
                                CompleteStart(command, false, RaUaErrorCode.InternalError, false);
                            }
                            else
                            {
                                ret = task.Result;
                            }

                            if (OperatingSystem.IsWindows())
                            {
                                // On Windows the launch is always awaited; elsewhere a failed
                                // registration means the launch never starts.
                                startTask.Wait();
                            }
                            else if (ret)
                            {
                                startTask.Start();
                                startTask.Wait();
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Trace($"{Name}.StartApplication", e);
                        }

                        OnAppStartCompleted(ret);
                    });
            }
            catch (Exception e)
            {
                Log.Trace($"{Name}.StartApplication", e);
                CompleteStart(false, RaUaErrorCode.InternalError, true);
            }
        }

        /// <summary>
        /// Requires a live service; calling it after TerminateSio would throw on the null service.
        /// </summary>
        private void CompleteStart(bool ret, RaUaErrorCode error, bool terminate)
        {
            sio.SendUnattendedStartResult(ret, error);

            if (terminate)
            {
                OnAppStartCompleted(ret);
            }
        }

        private void CompleteStart(string command, bool ret, RaUaErrorCode errorCode, bool terminate)
        {
            sio.HandleUnattendedStart(command, ret, errorCode);

            if (terminate)
            {
                OnAppStartCompleted(ret);
            }
        }

        /// <summary>
        /// Restarts remote access/control target application
        /// </summary>
        public void SetLevel(bool v3CommMode, int sessionId)
        {
            if (!PlatformFactory.GetUnattendedAccess().B(v3CommMode))
            {
                return;
            }

            if (appStartCompletedEvent != null && !appStartCompletedEvent.WaitOne(0))
            {
                return;
            }

            OnTransitionProcessStarted();

            try
            {
                var appStarter = new AppStarter();
                var processId = appStarter.Restart(v3CommMode, sessionId);
                OnAppStartCompleted(processId > 0);
            }
            catch (Exception e)
            {
                Log.Trace($"{Name}.RestartApplication", e);
                OnAppStartCompleted(false);
            }
        }

        public void ApplyLevel(bool restart, int pid)
        {
            // Processes that pass the filter are left running; only the others are restarted.
            if (ProcessFilter.A(pid))
            {
                return;
            }

            SetLevel(restart, pid);
        }

        /// <summary>
        /// Terminates if target application is running
        /// </summary>
        private bool CloseApplication()
        {
            try
            {
                return AppProcessManager.A().A(0, false);
            }
            catch (Exception e)
            {
                Log.Trace($"{Name}.CloseApplication", e);
                return false;
            }
        }

        public void CloseClient()
        {
            sio?.SendServerDisconnect();
        }

        private bool ResolveSwitchUser(out bool switchUser)
        {
            switchUser = false;

            if (!string.IsNullOrEmpty(sessionUserName))
            {
                return true;
            }

            return PlatformFactory.GetUnattendedAccess().A(out switchUser);
        }

        private void UpdateDisconnectMode(bool join)
        {
            disconnectMode = Common.UnattendedAccessDisconnect.Mode.Disable;

            if (join)
            {
                return;
            }

            disconnectMode = PlatformFactory.GetUnattendedAccess().A();
        }

        public Common.UnattendedAccessDisconnect.Mode GetDisconnectMode()
        {
            return disconnectMode;
        }

        public MbsAccessResponse HandleAccessRequest(AccessRequestArgs args)
        {
            if (args != null)
            {
                args.ProviderInfo.InvokeToken = AppState.A().aiC.aiE.A(args.ProviderInfo.Config);
            }

            string MbsGetUaCommand() =>
                AccessCommandBuilder.F().A(args);

            return HandleRequest(true, args, MbsGetUaCommand, "MbsAccessRequest");
        }

        public MbsAccessResponse HandleManagedSystemRequest(AccessRequestArgs args)
        {
            if (args != null)
            {
                args.ProviderInfo.InvokeToken = AppState.A().aiC.aiE.A(args.ProviderInfo.Config);
            }

            string RaManagedSystemGetUaCommand() =>
                AccessCommandBuilder.F().A(args);

            return HandleRequest(false, args, RaManagedSystemGetUaCommand, "RaManagedSystemRequest");
        }

        /// <summary>
        /// With no app running, no pending commands and no client attached, the connection manager
        /// may be reset before the request is handled.
        /// </summary>
        private MbsAccessResponse HandleRequest(bool remoteMode, AccessRequestArgs args, CommandProvider GetUaCommand, string info)
        {
            Log.Info($"{Name}.{info}");

            if (AppProcessManager.A().A(0) == 0
                && AppState.A().aiC.aid.Count == 0
                && sio != null
                && sio.CurrentClient() == null
                && ConnectionManager.A().c(true))
            {
                ConnectionManager.A().b(true);
            }

            var response = new MbsAccessResponse();
            try
            {
                if (RaConfig.Instance.ServerConfig.PreventIncomingConnection)
                {
                    response.ErrorCode = MbsAccessErrorCodes.InConnectionsDisabled;
                    return response;
                }

                // Encryption is forced for remote mode, or whenever unattended access is currently
                // off.
                ForceConfigure(remoteMode
                || !RaConfig.Instance.ServerConfig.UnattendedAccessEnabled
                , args.CommandLineMode.IsSet
                );

                response.ShellCommand = GetUaCommand();
                AppRuntimeState.A().aiF = DateTime.Now;
            }
            catch (Exception e)
            {
                Log.Trace($"{Name}.{info}", e);

                response.ErrorCode = MbsAccessErrorCodes.InternalError;
                response.ErrorDetails = e.Message;
            }

            return response;
        }

        private void ForceConfigure(bool encrypted, bool commandLine)
        {
            // A configuration change requires closing the running app and rebuilding the service;
            // failing to close aborts the request with an exception.
            var configured = RaConfig.Instance.ServerConfig.ConfigureUnattendedAccess(encrypted, true, commandLine);

            if (configured)
            {
                Log.Info($"{Name}.ForceConfigure: encrypted={RaConfig.Instance.ServerConfig.IsEncryptionRequired}, commandLine={commandLine}");
                if (!CloseApplication())
                {
                    throw new Exception("Close running application failed");
                }

                RaConfig.Instance.Save();
                InitializeIfEnabled(true);
            }
            else
            {
                InitSio(false);
            }
        }

        public string GetActiveUserName()
        {
            if (sio != null && sio.CurrentClient() != null)
            {
                return sio.CurrentClient().GetDisplayName();
            }

            return string.Empty;
        }

        public void DisconnectAll()
        {
            sio?.SendClientDisconnect(false);
        }

        private void OnTransitionProcessStarted()
        {
            lock (syncRoot)
            {
                Log.Info($"{Name}.OnTransitionProcessStarted");
                
                try
                {
                    if (appStartCompletedEvent == null)
                    {
                        appStartCompletedEvent = new ManualResetEvent(false);
                    }
                    else
                    {
                        appStartCompletedEvent.Reset();
                    }
                }
                catch (Exception e)
                {
                    Log.Trace($"{Name}.OnTransitionProcessStarted", e);
                }
            }
        }

        /// <summary>
        /// Tracks shutdown of application in a non-blocking thread 
        /// </summary>
        /// <param name="id">process id</param>
        public void StartConnectionControl(int id)
        {
            // Polls every 100 ms and reports a failed start as soon as the process is gone. The
            // loop continues until the token is cancelled or cleared, and the token is disposed on
            // exit.
            void StartedAppConnectionControl()
            {
                try
                {
                    connectionControlCts = new CancellationTokenSource();

                    do
                    {
                        if (!ProcessMonitor.A(id))
                        {
                            Log.Info($"{Name}.StartedAppConnectionControl: shutdown detected for processId {id}");
                            OnAppStartCompleted(false);
                        }

                        ActivityMonitor.e().a(100).Wait();
                    }
                    while (connectionControlCts != null && !connectionControlCts.IsCancellationRequested);
                }
                catch
                {
                }

                if (connectionControlCts != null)
                {
                    try
                    {
                        connectionControlCts.Dispose();
                    }
                    catch
                    {
                    }

                    connectionControlCts = null;
                }
            }

            Task.Run(StartedAppConnectionControl);
        }

        private void OnAppStartCompleted(bool ret)
        {
            lock (syncRoot)
            {
                Log.Info($"{Name}.OnAppStartCompleted({ret})");

                // No start is in progress (events closed or never created), so late results are
                // ignored.
                if (appStartCompletedEvent == null)
                {
                    return;
                }

                if (!ret)
                {
                    OnAppStartFailure();
                }
                else
                {
                    OnAppStartSuccess();
                }
            }
        }

        private void OnAppStartFailure()
        {
            try
            {
                connectionControlCts?.Cancel();

                // Cleanup only runs when no user session is active; otherwise the running app is
                // left alone.
                if (!ActivityMonitor.B().B(AppState.a()))
                {
                    AgentState.g().b("unattended access request not completed");

                    AppProcessManager.A().A(0, false);
                }
            }
            catch (Exception e)
            {
                Log.Trace($"{Name}.OnAppStartFailure", e);
            }

            appStartCompletedEvent?.Set();

            inConnectionHandshakeCompletedEvent?.Set();
        }

        /// <summary>
        /// The handshake event is reset before the start event is set, so waiters see a pending
        /// handshake rather than a stale one.
        /// </summary>
        private void OnAppStartSuccess()
        {
            if (inConnectionHandshakeCompletedEvent == null)
            {
                inConnectionHandshakeCompletedEvent = new ManualResetEvent(false);
            }
            else
            {
                inConnectionHandshakeCompletedEvent.Reset();
            }

            connectionControlCts?.Cancel();

            Task.Run(OnInConnectionHandshakeProcess);

            appStartCompletedEvent.Set();
        }

        public void Clear()
        {
            inConnectionHandshakeCompletedEvent?.Set();
        }

        private void WaitForAppTransitionProcessesCompletion()
        {
            Log.Info("WaitForAppTransitionProcessesCompletion");

            if (appStartCompletedEvent != null)
            {
                // Bounded waits, 60 s for start and 30 s for handshake, so a stuck start cannot
                // block new requests forever.
                Log.Info($"Wait for appStartCompletedEvent: {appStartCompletedEvent.WaitOne(60000)}");
            }

            if (inConnectionHandshakeCompletedEvent != null)
            {
                Log.Info($"Wait for inConnectionHandshakeCompletedEvent: {inConnectionHandshakeCompletedEvent.WaitOne(30000)}");
            }
        }

        private void CloseEvents()
        {
            if (appStartCompletedEvent != null)
            {
                try
                {
                    appStartCompletedEvent.Close();
                }
                catch
                {
                }

                appStartCompletedEvent = null;
            }

            if (inConnectionHandshakeCompletedEvent != null)
            {
                try
                {
                    inConnectionHandshakeCompletedEvent.Close();
                }
                catch
                {
                }

                inConnectionHandshakeCompletedEvent = null;
            }

            if (connectionControlCts != null
                && !connectionControlCts.IsCancellationRequested)
            {
                connectionControlCts.Cancel();
            }
        }

        /// <summary>
        /// A Default setting falls back to the mode chosen at the last start; Disable leaves the
        /// session as it is.
        /// </summary>
        public void Shutdown()
        {
            var mode = RaConfig.Instance.ServerConfig.UnattendedAccessDisconnectConfig.Mode;
            if (mode == Common.UnattendedAccessDisconnect.Mode.Default)
            {
                mode = GetDisconnectMode();
            }

            Log.Info($"{Name}.ProcessDisconnectMode({mode})");

            if (mode == Common.UnattendedAccessDisconnect.Mode.Disable)
            {
                return;
            }

            PlatformFactory.GetUnattendedAccess().A(out bool _);
        }

        private void LogonUserActivity()
        {
            InitializeIfEnabled(true);
        }

        private void ResumeInitialize()
        {
            InitializeIfEnabled(true);
        }
        
        private void OnResumeFromSuspend()
        {
            InitializeIfEnabled(true);
        }

        /// <summary>
        /// Ends on handshake completion, roughly 30 s, or process shutdown, then always sets the
        /// event.
        /// </summary>
        private void OnInConnectionHandshakeProcess()
        {
            try
            {
                var processShutdown = false;
                var sw = new Stopwatch();
                sw.Start();

                do
                {
                    if (inConnectionHandshakeCompletedEvent == null || inConnectionHandshakeCompletedEvent.WaitOne(1))
                    {
                        break;
                    }

                    // Elapsed.Seconds is only the seconds part (0-59), so this holds only between
                    // about 31 and 59 s of elapsed time.
                    if (sw.Elapsed.Seconds > 30)
                    {
                        break;
                    }

                    processShutdown = ActivityMonitor.B().A(AppState.a(), 250);
                }
                while (!processShutdown);

                sw.Stop();

                inConnectionHandshakeCompletedEvent?.Set();

                Log.Info($"{Name}.OnAppStartSuccess, wait for connection result={processShutdown}");
            }
            catch (Exception e)
            {
                Log.Trace($"{Name}.OnAppStartSuccess", e);
            }
        }

        private delegate string CommandProvider();
    }
}
