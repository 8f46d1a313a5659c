/*
 * Keeps a socket connection from the SioCore base to a management backend and answers the requests
 * that arrive on it. The constructor reads the endpoint from config and builds a reconnection
 * control whose callback calls EnsureRegister, which connects only while no connection is up. Each
 * successful connect sends a registration message, pings are echoed back as pongs, and invoke
 * requests are dispatched on worker threads to log, access, install, update, uninstall, account
 * and config handlers. Every handler answers through SendInvokeResult, which echoes the request's
 * method, channel and call id. Install-type commands may run asynchronously, with their progress
 * kept in a shared dictionary and fetched later with GetAsyncResult.
 */
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Feedback;
using GalroLio.CorpServices.Installation;
using GalroLio.CorpServices.Mbs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quobject.EngineIoClientDotNet.ComponentEmitter;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CorpOsObjects = GalroLio.CorpServices.CorpOsObjects;
using SystemInfo = GalroLio.CommonHelpers.SystemInfo;

namespace JaldaNo
{
    /// <summary>
    /// Managed system SioCore
    /// </summary>
    public class SioMbs : SioCore, IDisposable
    {
        /// <summary>
        /// Passed to the base class and to the reconnection control, and used as the log prefix in
        /// SendLog.
        /// </summary>
        private const string ClsName = "SioMbs";

        /// <summary>
        /// Supplied by the caller and used for the registered notification, HID regeneration,
        /// config refresh and account update. It is assigned after ReadConfig and
        /// InitReconnectionControl, so if either throws in the constructor it stays null.
        /// </summary>
        private readonly ISioMbsEventsHandler _eventsHandler;
        /// <summary>
        /// Created in the constructor; its callback drives automatic reconnects through
        /// EnsureRegister.
        /// </summary>
        private RaReconnectionControl _reconnectionControl;

        /// <summary>
        /// Keyed by the request id handed back to the backend. It is read and changed from several
        /// tasks and threads under a lock on itself, and an entry is removed only once a timeout callback
        /// finds its command completed.
        /// </summary>
        private readonly Dictionary<string, MbsAsyncCommandState> _asyncCommandsState = new Dictionary<string, MbsAsyncCommandState>();

        /// <summary>
        /// Set to true on socket connect and to false on disconnect or connect error;
        /// EnsureRegister skips Connect while it is true.
        /// </summary>
        private bool _connected;

        #region Dispose

        /// <summary>
        /// Makes a second Dispose call return without touching the reconnection control again.
        /// </summary>
        private bool _disposed;

        #endregion

        /// <summary>
        /// Create SioMbs instance 
        /// </summary>
        /// <param name="eventsHandler">SIO events handler</param>
        public SioMbs(ISioMbsEventsHandler eventsHandler) : base(ClsName)
        {
            // Any exception here is only logged, so the constructor can return an instance whose
            // endpoint, reconnection control or events handler were never set. SessionId.Get is
            // called for its effect only; its value is discarded.
            try
            {
                ReadConfig();
                InitReconnectionControl();

                _eventsHandler = eventsHandler;

                SessionId.Get();
            }
            catch (Exception e)
            {
                Logger.Error(Cls("Ctor"), e);
            }
        }

        /// <summary>
        /// Read config
        /// </summary>
        private void ReadConfig()
        {
            try
            {
                // Host, port, SSL flag and timeout come from the managed connect config; for
                // example, TimeoutSeconds of 30 gives a ConnectionTimeout of 30 seconds. On
                // failure the error is logged and ServerUri and ConnectionTimeout keep their
                // previous values.
                var mbsConfig = RaConfig.Instance.AppConfig.ManagedConfig.ConnectConfig;
                ServerUri = new RaNodeUri(AddressFamily.Unknown, mbsConfig.Host, null, mbsConfig.Port.ToString(), mbsConfig.UseSsl);
                ConnectionTimeout = TimeSpan.FromSeconds(mbsConfig.TimeoutSeconds);
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(ReadConfig)), e);
            }
        }

        private void InitReconnectionControl()
        {
            // Each reconnection attempt logs a notice and calls EnsureRegister, which returns at
            // once if the socket already reports a connection.
            _reconnectionControl = new RaReconnectionControl(true, () =>
            {
                Logger.Notice("Managed system service reconnection attempt...");
                EnsureRegister();
            }, ClsName);
        }

        public void OnPowerResume()
        {
            // The null-conditional call makes this a no-op when the constructor failed before the
            // control was created.
            _reconnectionControl?.OnPowerResume();
        }

        /// <summary>
        /// Connect to Management Backend node if not connected yet
        /// </summary>
        public void EnsureRegister()
        {
            try
            {
                // Returning here keeps repeated reconnection callbacks from opening a second
                // connection while one is up.
                if (_connected)
                {
                    return;
                }
                Connect(null);
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(EnsureRegister)), e);
            }
        }

        /// <summary>
        /// Ensure connection termination
        /// </summary>
        public void Terminate()
        {
            try
            {
                // Reconnection is stopped first, so the disconnect that follows is reported to a
                // control that is already stopped.
                _reconnectionControl.Stop();
                Disconnect(string.Empty);
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(Terminate)), e);
            }
        }

        protected override void IoSocketEventHandlersInit()
        {
            try
            {
                // The base handlers are registered first, then the ping and invoke handlers
                // specific to the management backend.
                base.IoSocketEventHandlersInit();

                IoSocket.On(SioMbsCommands.RmMbsPing, OnPing);
                IoSocket.On(SioMbsCommands.RmInvokeRequest, OnInvokeRequest);
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(IoSocketEventHandlersInit)), e);
            }
        }

        protected override void OnSocketConnect()
        {
            try
            {
                // The flag is set before the control and the registration message are touched, so
                // a reconnection callback arriving meanwhile sees the link as up.
                _connected = true;

                _reconnectionControl.OnConnect();
                SendRegistrationRequest();
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(OnSocketConnect)), e);
            }
        }

        protected override void OnSocketConnectError(object data)
        {
            // A failed connect is handled exactly like a dropped connection, so both reach the
            // reconnection control.
            OnDisconnect(data);
        }

        protected override void OnSocketDisconnect(object data)
        {
            OnDisconnect(data);
        }

        private void OnDisconnect(object data)
        {
            try
            {
                _connected = false;

                // Lets the reconnection control schedule further attempts, which come back through
                // EnsureRegister.
                _reconnectionControl.OnDisconnect();
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(OnDisconnect)), e);
            }
        }

        private void SendRegistrationRequest()
        {
            try
            {
                var registrationMsg = CreateRegisterMessage();
                // The registration is emitted without waiting for any acknowledgement from the
                // backend.
                IoSocket.EmitExt(SioMbsCommands.RmMbsRegister, registrationMsg);

                // OnClientRegistered runs on its own thread, so this method returns right after
                // the emit. If building the message throws, the catch below logs it and this
                // thread is never started.
                new Thread(_eventsHandler.OnClientRegistered).Start();
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(SendRegistrationRequest)), e);
            }
        }

        private JToken CreateRegisterMessage()
        {
            // Guid.Parse throws a FormatException when the configured ProviderId is not a GUID;
            // that exception reaches SendRegistrationRequest's catch, so no registration is sent.
            var message = new RegisterMsg
            {
                providerId = Guid.Parse(RaConfig.Instance.ManagedSystemConfig.ProviderId),
                hardwareId = HardwareId.GetValue(),
                ComputerName = RaConfig.Instance.GetComputerName(),
                applicationID = "ra",
                BuildType = RaManagedSystemConfig.BuildType,
                BackupBuildVersion = RaConfigStatic.ProductVersion.ToString(),
                CommonUserMode = true,
                SupportedRemoteProtocols = new[] { "bsp" },
                InstanceType = SystemInfo.VMInstanceEnum.None,
                RaInfo = new RaInfo
                {
                    IsRunned = true,
                    SetupVersion = RaConfigStatic.ProductVersion.ToString()
                }
            };

            // The message object is serialized into a JSON token, which is the form EmitExt
            // receives here.
            return JToken.FromObject(message);
        }

        private void OnPing(object data)
        {
            var procName = Cls(nameof(OnPing));

            try
            {
                // The ping payload itself is reused as the pong, so every field the backend sent
                // comes back unchanged along with the added ones. A payload that is not a JSON
                // object fails this cast, and no pong is sent.
                var jData = (JObject)data;

                //// INF: RA-212 - do everything possible to allow Management Backend to receive pong messages, even in high-latency environments
                jData[SioMbsCommands.RmMbsPongTime] = DateTimeOffset.UtcNow.ToString("o");
                // The session id is added in its own try block, so a failure there is logged and
                // the pong is still sent.
                try
                {
                    jData[SioMbsCommands.RmMbsSessionId] = SessionId.Get();
                }
                catch (Exception e)
                {
                    Logger.Error(procName, e);
                }

                var bootTime = CommonOsObjects.SysState.GetBootTime();

                // When the boot time is unknown, the uptime field is simply left out of the pong.
                if (bootTime != null)
                {
                    // Uptime is counted in whole seconds, truncated toward zero: a boot 2 hours
                    // and 30.7 seconds ago gives 7230.
                    jData[SioMbsCommands.RmMbsUpTime] = (long)DateTime.Now.Subtract(bootTime.Value).TotalSeconds;
                }

                IoSocket.EmitExt(SioMbsCommands.RmMbsPong, jData);
            }
            catch (Exception e)
            {
                Logger.Error($"{procName ?? ""}", e);
            }
        }

        /// <summary>
        /// Manage invokation for Management Backend node
        /// </summary>
        /// <param name="data">json data</param>
        private void OnInvokeRequest(object data)
        {
            var jData = (JObject)data;
            // The cast selects the JObject overload, so this is not a recursive call. That
            // overload starts yet another thread for the actual work.
            new Thread(() => {

                OnInvokeRequest((JObject)data);

            }).Start();
        }

        private void OnInvokeRequest(JObject jData)
        {
            var procName = Cls(nameof(OnInvokeRequest));
            // The whole dispatch runs on a new thread, so the socket event handler returns at once
            // while slow commands are still being processed.
            new Thread(() => {
                try
                {
                    // A missing or null method turns into a NullReferenceException here, which the
                    // outer catch answers as a failure carrying the exception message.
                    var method = ((string)jData["method"]).ToString();

                    // These locals stay unassigned on purpose: every case except execute-command
                    // returns, so only that case reaches the second switch, where commandName and
                    // arguments are definitely assigned.
                    string commandName;
                    string arguments;
                    string profile;
                    string message;

                    switch (method)
                    {
                        case SioMbsCommands.RmInvokeMethodExecuteCommand:
                            {
                                commandName = ((string)jData["args"][SioMbsCommands.RmInvokeArgCommandName]).ToString();
                                arguments = string.Empty;
                                // Arguments are optional: if they are missing or unreadable,
                                // arguments stays an empty string.
                                try
                                {
                                    arguments = ((string)jData["args"][SioMbsCommands.RmInvokeArgArguments]).ToString();
                                }
                                catch { }
                                break;
                            }
                        case SioMbsCommands.RmInvokeMethodSendLog:
                            {
                                profile = ((string)jData["args"][SioMbsCommands.RmInvokeArgProfile]).ToString();
                                message = ((string)jData["args"][SioMbsCommands.RmInvokeArgMessage]).ToString();

                                Logger.Notice($"{procName}.{method}.{profile}");
                                // The success reply is sent once SendLog returns, even if SendLog
                                // caught and logged an error while building the report.
                                SendLog(profile, message);
                                SendInvokeResult(jData, true, "Diagnostic log sent");
                                return;
                            }

                        case SioMbsCommands.RmInvokeMethodRegenerateHid:
                            {
                                Logger.Notice($"{procName}.{method}");

                                // In boot-restore mode the HID is never regenerated; a
                                // not-supported result is returned to the backend instead.
                                if (!HardwareId.IsBootRestoreMode)
                                {
                                    // On success, the text sent back to the backend is the HID
                                    // produced by the events handler.
                                    var successful = _eventsHandler.RegenerateHid(out string hid);
                                    SendInvokeResult(jData, successful, hid);
                                }
                                else
                                {
                                    SendInvokeResult(jData, MbsExecuteCommandResult.NotSupportedForBootRestoreMode());
                                }

                                return;
                            }

                        default:
                            {
                                // Methods that are not recognized get a failure reply, and no
                                // command is run.
                                SendInvokeResult(jData, false, "Unknown method");
                                return;
                            }
                    }

                    // The arguments are logged only after any "Pass" value in them has been
                    // masked.
                    Logger.Notice($"{procName}.{method}.{commandName}({FormatCommandArgsForLogging(arguments)})");

                    switch (commandName)
                    {
                        case SioMbsCommands.RmAccessRequest:
                            {
                                // OnAccessRequest turns exceptions into an InternalError response,
                                // so an access request always gets a typed reply.
                                SendInvokeResult(jData, OnAccessRequest(AccessRequestArgs.FromArgs(arguments)));
                                break;
                            }
                        case SioMbsCommands.RmInstallApp:
                            {
                                InstallApp(jData, arguments);
                                break;
                            }
                        case SioMbsCommands.RmForceUpdate:
                            {
                                ForceUpdate(jData, arguments);
                                break;
                            }
                        case SioMbsCommands.RmUninstall:
                            {
                                UninstallApp(jData, arguments);
                                break;
                            }
                        case SioMbsCommands.RmEditAccount:
                            {
                                EditAccount(jData, arguments);
                                break;
                            }
                        case SioMbsCommands.RmUpdateConfig:
                            {
                                // The config update is started but not awaited, so success is
                                // reported before the update finishes.
                                _eventsHandler.UpdateConfigAsync();
                                SendInvokeResult(jData, MbsExecuteCommandResult.Success());
                                break;
                            }
                        case SioMbsCommands.RmGetAsyncResult:
                            {
                                // Polls a command that was started in async mode; see
                                // ExecuteInstallCommand.
                                GetAsyncResult(jData, arguments);
                                break;
                            }
                        default:
                            {
                                SendInvokeResult(jData, false, "Unknown command name");
                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(procName, ex);
                    // The reply still echoes the request's method, channel and call id, so the
                    // backend can match the failure to its call.
                    SendInvokeResult(jData, false, ex.Message);
                }
            }).Start();
        }

        /// <summary>
        /// Masks every "Pass":"…" pair up to the first closing quote: {"Login":"u","Pass":"abc"}
        /// becomes {"Login":"u","Pass":"***"}. Only this exact spelling is masked, with no
        /// whitespace around the colon.
        /// </summary>
        private string FormatCommandArgsForLogging(string source)
        {
            var regex = new Regex("\"Pass\":\"(.*?)\"");

            return regex.Replace(source, "\"Pass\":\"***\"");
        }

        private void SendInvokeResult(JObject invokeRequest, MbsAccessResponse result)
        {
            // Counted as success only when ErrorCode is None; the serialized response goes out
            // either way, under the result key or the error key.
            SendInvokeResult(invokeRequest, result.ErrorCode == MbsAccessErrorCodes.None, result.Serialize());
        }

        private void SendInvokeResult(JObject invokeRequest, MbsExecuteCommandResult result)
        {
            // A ResultCode of zero means success; any other code sends the serialized result under
            // the error key.
            SendInvokeResult(invokeRequest, result.ResultCode == 0, result.Serialize());
        }

        private void SendInvokeResult(JObject invokeRequest, MbsAsyncCommandResult result)
        {
            // An async progress result is always sent as a success, so a command that is still
            // running is not reported as an error.
            SendInvokeResult(invokeRequest, true, result.Serialize());
        }

        /// <summary>
        /// On success, wraps the text in an envelope holding the command name and status 200; on
        /// failure, sends the text as a plain error.
        /// </summary>
        private void SendInvokeResultNested(JObject invokeRequest, bool invokeBoolResult, string invokeStringResult)
        {
            if (!invokeBoolResult)
            {
                SendInvokeResult(invokeRequest, false, invokeStringResult);
                return;
            }

            var outerJRes = new JObject
            {
                ["MethodName"] = ((string)invokeRequest["args"][SioMbsCommands.RmInvokeArgCommandName]).ToString(),
                ["StatusCode"] = 200,
                ["Result"] = invokeStringResult
            };

            SendInvokeResult(invokeRequest, true, outerJRes.ToString());
        }

        private void SendInvokeResult(JObject invokeRequest, bool invokeBoolResult, string invokeStringResult)
        {
            var procName = Cls(nameof(SendInvokeResult));

            try
            {
                // The result text goes under the result key when invokeBoolResult is true and
                // under the error key when it is false. Channel and call id are copied unchanged
                // from the request.
                var jdata = new JObject {
                    [SioMbsCommands.RmInvokeMethod] = invokeRequest[SioMbsCommands.RmInvokeMethod],
                    [invokeBoolResult ? SioMbsCommands.RmInvokeResult : SioMbsCommands.RmInvokeError] = invokeStringResult,
                    [SioMbsCommands.RmInvokeChannel] = invokeRequest[SioMbsCommands.RmInvokeChannel],
                    [SioMbsCommands.RmInvokeCallId] = invokeRequest[SioMbsCommands.RmInvokeCallId]
                };

                IoSocket.EmitExt(SioMbsCommands.RmInvokeResponse, jdata);

                // Logging sits in its own try block, so a logging failure after a successful emit
                // is ignored and not reported as a send error.
                try
                {
                    Logger.Notice($"{procName}: {FormatInvokeResultForLogging(invokeStringResult)}");
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger.Error($"{procName} on {JsonConvert.SerializeObject(invokeRequest)}", ex);
            }
        }

        private string FormatInvokeResultForLogging(string source)
        {
            // Masks "&k" followed by word characters and up to two "=", for example
            // "a=1&kAbc12==&b" becomes "a=1&k***&b".
            var regex = new Regex("&k\\w+(=){0,2}");

            return regex.Replace(source, "&k***");
        }

        private MbsAccessResponse OnAccessRequest(AccessRequestArgs args)
        {
            try
            {
                // Any exception from the unattended-access service becomes an InternalError
                // response that carries the exception message.
                return UnattendedAccess.Instance.RaManagedSystemRequest(args);
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(OnAccessRequest)), e);
                return new MbsAccessResponse
                {
                    ErrorCode = MbsAccessErrorCodes.InternalError,
                    ErrorDetails = e.Message
                };
            }
        }

        /// <summary>
        /// MBS requests client's log data.
        /// Send information and counters to FB
        /// </summary>
        private void SendLog(string profile, string message)
        {
            try
            {
                Logger.Notice($"{ClsName}.SendLog({profile}, {message}");
                // Puts the provider id, the computer name and the hardware id ahead of the
                // backend's message in the report text.
                var description = $"Automatic diagnostic log. ProviderId {RaConfig.Instance.ManagedSystemConfig.ProviderId}; Computer: {RaConfig.Instance.GetComputerName()}" +
                                       $" ({HardwareId.GetValue()}){Environment.NewLine}{message}";
                // The report task is not awaited, so only exceptions thrown while starting it
                // reach the catch below; failures inside the task do not.
                var feedbackTask = new RaFeedbackHelper().SendReportAsync(new UserDefinedFeedbackConfig
                {
                    AttachLogs = true,
                    UserName = string.Empty,
                    Email = RaConfig.Instance.ManagedSystemConfig.Login,
                    Text = description,
                    PostToForum = false
                });
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(SendLog)), e);
            }
        }

        private void InstallApp(JObject jData, string parameters)
        {
            try
            {
                // Bad JSON throws here and is answered in the catch with an internal-failure
                // reply.
                var installCmdParameters = JsonConvert.DeserializeObject<InstallAppParameters>(parameters);
                var installAppParametersExt = new InstallAppParametersExt(installCmdParameters);

                // The installer is created only when ExecuteInstallCommand invokes this delegate,
                // after the boot-restore check.
                var asyncInstallCommand = new Func<Task<AppInstallerResult>>(() => new AppInstaller().InstallAsync(null, installAppParametersExt));
                ExecuteInstallCommand(jData, installAppParametersExt, asyncInstallCommand);
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(InstallApp)), e);
                SendInvokeResult(jData, MbsExecuteCommandResult.InternalFailure());
            }
        }

        private void ForceUpdate(JObject jData, string parameters)
        {
            try
            {
                var forceUpdateParameters = JsonConvert.DeserializeObject<InstallAppParameters>(parameters);
                var installAppParametersExt = new InstallAppParametersExt(forceUpdateParameters);

                // Same flow as InstallApp, except UpdateAsync also gets the server-disconnect
                // callback from the unattended-access service.
                var asyncInstallCommand = new Func<Task<AppInstallerResult>>(() => new AppInstaller().UpdateAsync(UnattendedAccess.Instance.SendServerDisconnectCommand, installAppParametersExt));
                ExecuteInstallCommand(jData, installAppParametersExt, asyncInstallCommand);
            }
            catch (Exception e)
            {
                Logger.Error(Cls("RunForceUpdate"), e);
                SendInvokeResult(jData, MbsExecuteCommandResult.InternalFailure());
            }
        }

        private void UninstallApp(JObject jData, string parameters)
        {
            try
            {
                // The uninstall takes no parameters from the request, so the command runs with
                // default extended parameters.
                var installAppParametersExt = new InstallAppParametersExt();

                var asyncInstallCommand = new Func<Task<AppInstallerResult>>(() =>
                {
                    // The uninstall flag is set only when the delegate runs, that is, after the
                    // boot-restore check has passed.
                    ServiceState.Instance.UninstallInProgress = true;
                    return new AppInstaller().UninstallAsync(UnattendedAccess.Instance.SendServerDisconnectCommand);
                });
                ExecuteInstallCommand(jData, installAppParametersExt, asyncInstallCommand);
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(UninstallApp)), e);
                SendInvokeResult(jData, MbsExecuteCommandResult.InternalFailure());
            }
        }

        private void ExecuteInstallCommand(JObject jData, InstallAppParametersExt installAppParametersExt,
            Func<Task<AppInstallerResult>> asyncInstallCommand)
        {
            // In boot-restore mode no install-type command runs; the not-supported result is sent
            // back at once.
            if (HardwareId.IsBootRestoreMode)
            {
                SendInvokeResult(jData, MbsExecuteCommandResult.NotSupportedForBootRestoreMode());
                return;
            }
            // In sync mode, success is reported before the command even starts, and the returned
            // task is not awaited, so its outcome never reaches the backend.
            if (!installAppParametersExt.IsAsync)
            {
                SendInvokeResult(jData, MbsExecuteCommandResult.Success());
                asyncInstallCommand();
                return;
            }

            // The "D" format gives the 36-character hyphenated GUID that the backend later sends
            // back to GetAsyncResult.
            var asyncResult = new MbsAsyncCommandResult
            {
                RequestId = Guid.NewGuid().ToString("D")
            };
            var state = new MbsAsyncCommandState();
            lock (_asyncCommandsState) { _asyncCommandsState.Add(asyncResult.RequestId, state); }

            // The continuation runs whether the delay ends on time or is cut short by Complete
            // cancelling the token. For example, with a Timeout of 0 (so 5000 ms): an install that
            // finishes in 2 s gets its final result sent at 2 s, while one that takes 20 s gets
            // its RequestId reply at 5 s.
            Task.Delay(ResolveAsyncTimeout(installAppParametersExt.Timeout), state.CtsTimeout.Token)
                .ContinueWith(_ =>
                {
                    OnAsyncCommandTimeoutExceeded(jData, state, asyncResult);
                });

            Task.Run(async () =>
                    {
                        // The progress callback is attached before the command starts, so every
                        // state change lands in StateText and can be reported by GetAsyncResult.
                        installAppParametersExt.InstallStateChanged =
                          stateText => state.StateText = stateText;
                        return await asyncInstallCommand();
                    })
                .ContinueWith(t => state.Complete(t.Status == TaskStatus.RanToCompletion
                    ? MbsExecuteCommandResult.FromAppInstallerResult(t.Result)
                    : MbsExecuteCommandResult.InternalFailure()));
        }

        private void GetAsyncResult(JObject jData, string parameters)
        {
            // A deserialization error propagates to the dispatcher's catch, which sends a failure
            // reply.
            var asyncParameters = JsonConvert.DeserializeObject<GetAsyncResultParameters>(parameters);
            var requestId = asyncParameters.RequestId;
            MbsAsyncCommandState state = null;
            if (!string.IsNullOrEmpty(requestId))
            {
                lock (_asyncCommandsState) { _asyncCommandsState.TryGetValue(requestId, out state); }
            }
            // A missing, empty or unknown request id gets the invalid-request-id result.
            if (state == null)
            {
                SendInvokeResult(jData, MbsExecuteCommandResult.InvalidRequestId());
                return;
            }

            // A finished command is answered at once; this path does not remove its dictionary
            // entry.
            if (state.Completed)
            {
                SendInvokeResult(jData, state.Result);
                return;
            }

            // While the command is running, the reply waits up to the requested time or until
            // completion cancels the shared token; it then sends either the final result or the
            // current progress text.
            Task.Delay(ResolveAsyncTimeout(asyncParameters.TimeoutMilliseconds), state.CtsTimeout.Token)
                .ContinueWith(t =>
                {
                    OnAsyncCommandTimeoutExceeded(jData, state,
                        new MbsAsyncCommandResult
                        {
                            RequestId = requestId,
                            ProgressState = state.StateText
                        });
                });
        }

        /// <summary>
        /// Zero or a negative value falls back to 5000 ms, so -1 gives 5000 and 12000 gives 12000.
        /// </summary>
        private int ResolveAsyncTimeout(int timeout)
        {
            if (timeout <= 0)
            {
                return 5 * 1000;
            }
            return timeout;
        }

        private void OnAsyncCommandTimeoutExceeded(JObject jData, MbsAsyncCommandState state, MbsAsyncCommandResult asyncResult)
        {
            // A command that is still running gets the request id, plus progress when given, and
            // its state stays registered so it can be polled again.
            if (!state.Completed)
            {
                SendInvokeResult(jData, asyncResult);
                return;
            }

            // Once a result has been delivered, the token source is disposed and the entry is
            // removed, so later polls for this id get the invalid-request-id result.
            SendInvokeResult(jData, state.Result);
            state.CtsTimeout.Dispose();
            lock (_asyncCommandsState) { _asyncCommandsState.Remove(asyncResult.RequestId); }
        }

        private void EditAccount(JObject invokeRequest, string parameters)
        {
            RmEditAccountCredentials editAccountCred;
            try
            {
                // A body of "null" deserializes to null; reading Credentials then throws, and the
                // catch answers with "Cannot deserialize parameters".
                var request = JsonConvert.DeserializeObject<RmEditAccountArgs>(parameters);
                editAccountCred = request.Credentials;
                if (request.Credentials == null)
                {
                    SendInvokeResult(invokeRequest, MbsExecuteCommandResult.Failure("Missing credentials"));
                    return;
                }
            }
            catch (Exception)
            {
                SendInvokeResult(invokeRequest, MbsExecuteCommandResult.Failure("Cannot deserialize parameters"));
                return;
            }
            try
            {
                // The handler reports back through the callback, so the reply may come from
                // another thread, after this method has returned.
                _eventsHandler.UpdateAccountAsync(editAccountCred.Login, editAccountCred.Pass,
                    delegate (bool result, string error)
                    {
                        // A success reply uses a default result; any failure is sent with one
                        // fixed message, whatever error the handler reported.
                        SendInvokeResult(invokeRequest, result ? new MbsExecuteCommandResult() : MbsExecuteCommandResult.Failure("Method execution failed"));
                        if (result)
                        {
                            // The backup credentials are stored only after a successful update,
                            // and only after the reply has been sent.
                            CorpOsObjects.Storage.SaveBackupCredentials(RaConfig.Instance.ManagedSystemConfig.ProviderId,
                                Tuple.Create(editAccountCred.Login, editAccountCred.Pass));
                        }
                    }, retriesEnabled: true);
            }
            catch (Exception e)
            {
                Logger.Error(Cls(nameof(EditAccount)), e);
                SendInvokeResult(invokeRequest, MbsExecuteCommandResult.Failure(e.Message));
            }
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization, which is the standard dispose pattern.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            
            // The flag is set before any cleanup, so a repeated call returns early even if the
            // cleanup throws.
            _disposed = true;
            if (disposing)
            {
                // The reconnection control is the only resource this class disposes itself.
                _reconnectionControl.Dispose();
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds the progress of one asynchronous install-type command. It is shared by the installer
    /// continuation, the timeout callbacks and GetAsyncResult, which run on different threads.
    /// </summary>
    public class MbsAsyncCommandState
    {
        public bool Completed;
        /// <summary>
        /// Every delay started for this command waits on this token, so a single Cancel call ends
        /// all pending waits.
        /// </summary>
        public readonly CancellationTokenSource CtsTimeout = new CancellationTokenSource();
        public MbsExecuteCommandResult Result;
        /// <summary>
        /// Filled by the installer's InstallStateChanged callback and sent as ProgressState while
        /// the command is running.
        /// </summary>
        public string StateText;

        public void Complete(MbsExecuteCommandResult result)
        {
            Completed = true;
            Result = result;
            StateText = null;
            // Cancelling after the result is stored wakes every pending delay, and each one then
            // sends the final result instead of progress.
            CtsTimeout.Cancel();
        }
    }
}
