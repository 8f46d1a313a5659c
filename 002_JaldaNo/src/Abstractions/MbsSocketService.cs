namespace Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;
    using GalroLio.CorpServices;
    using Quobject.EngineIoClientDotNet.ComponentEmitter;
    using GalroLio.Common;
    using Newtonsoft.Json.Linq;
    using JaldaNo;
    using GalroLio.CorpServices.Installation;
    using GalroLio.CorpServices.Feedback;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json;
    using global::A;
    using global::C;
    using global::E;
    using global::F;
    using global::e;
    using Connection;
    using GalroLio.CommonHelpers;

    /// <summary>
    /// Keeps a socket link to the management server, answers "rm-ping" and dispatches "rm-invoke"
    /// commands, replying on "rm-invoke:response" with the request's method, channel and callId
    /// echoed back.
    /// </summary>
    public class MbsSocketService : SioChannelBase, IDisposable
    {
        private const string LogPrefix = "SioMbs";
        private readonly ITransferSession sioMbsNotifier;
        private Reconnector mbsConnector;
        private bool isConnected;
        private bool disposed;
        /// <summary>
        /// Keyed by request id; added on the invoke thread and removed from delay continuations
        /// under a lock on itself, so every access must take that lock.
        /// </summary>
        private readonly Dictionary<string, PendingAsyncCall> asyncCommandResults = new Dictionary<string, PendingAsyncCall>();

        public MbsSocketService(ITransferSession notifier)
            : base(LogPrefix)
        {
            // Any failure here is only logged, so the object can exist with no channel or with a
            // null notifier; later calls then fail inside their own catch blocks.
            try
            {
                ReadConfig();
                InitConnector();

                this.sioMbsNotifier = notifier;
                SessionId.Get();
            }
            catch (Exception ex)
            {
                Log.Trace("SioMbs.Ctor", ex);
            }
        }

        private void ReadConfig()
        {
            try
            {
                var config = RaConfig.Instance.AppConfig.ManagedConfig.ConnectConfig;
                AddChannel(new ServerLocation(AddressFamily.Unknown, config.Host, null, config.Port.ToString(), config.UseSsl));
                // The timeout is read in seconds, so a TimeoutSeconds of 30 gives a 30 second
                // request timeout.
                this.RequestTimeout = TimeSpan.FromSeconds(config.TimeoutSeconds);
            }
            catch (Exception ex)
            {
                Log.Trace("SioMbs.ReadConfig", ex);
            }
        }

        private void InitConnector()
        {
            this.mbsConnector = new Reconnector(true, this.OnMbsSelectorReconnect, LogPrefix);
        }

        public void Disconnect()
        {
            // Disconnect starts the reconnector rather than closing the socket; the reconnector
            // calls OnMbsSelectorReconnect, which calls Connect.
            this.mbsConnector?.Start();
        }

        public void Connect()
        {
            try
            {
                // Skips registration while the flag is set, so repeated reconnect attempts do not
                // open a second link.
                if (this.isConnected)
                    return;

                this.Register(null);
            }
            catch (Exception ex)
            {
                Log.Trace("SioMbs.EnsureRegister", ex);
            }
        }

        public void Terminate()
        {
            try
            {
                // The reconnector is stopped before the socket so that closing the socket does not
                // trigger a new reconnect attempt.
                this.mbsConnector.Stop();

                this.StopSocket(string.Empty);
            }
            catch (Exception ex)
            {
                Log.Trace("SioMbs.Terminate", ex);
            }
        }

        protected override void RegisterSocketHandlers()
        {
            try
            {
                base.RegisterSocketHandlers();

                this.socket.On("rm-ping", this.OnPing);
                this.socket.On("rm-invoke", this.OnInvokeRequest);
            }
            catch (Exception ex)
            {
                Log.Trace("SioMbs.IoSocketEventHandlersInit", ex);
            }
        }

        protected override void OnSocketConnect()
        {
            try
            {
                // The flag is set before registration so that a Connect call arriving meanwhile
                // returns early.
                this.isConnected = true;

                this.mbsConnector.Connected();

                this.SendRegistrationRequest();
            }
            catch (Exception ex)
            {
                Log.Trace("SioMbs.OnSocketConnect", ex);
            }
        }

        protected override void OnSocketReconnect(object obj)
        {
            // A reconnect event from the socket counts as a lost link, so the flag is cleared and
            // the reconnector is told to take over.
            this.MarkDisconnected(obj);
        }

        protected override void OnSocketDisconnect(object reason)
        {
            this.MarkDisconnected(reason);
        }

        private void MarkDisconnected(object reason)
        {
            try
            {
                this.isConnected = false;

                this.mbsConnector.Disconnected();
            }
            catch (Exception ex)
            {
                Log.Trace("SioMbs.OnDisconnect", ex);
            }
        }

        private void SendRegistrationRequest()
        {
            try
            {
                var json = this.BuildRegistrationRequest();
                SocketEmitter.Emit(this.socket, "register", json);

                // Runs on its own thread so the socket's connect callback returns without waiting
                // on the notifier.
                var startEventListenerThread = new Thread(this.sioMbsNotifier.Close);
                startEventListenerThread.Start();
            }
            catch (Exception ex)
            {
                Log.Trace("SioMbs.SendRegistrationRequest", ex);
            }
        }

        private JToken BuildRegistrationRequest()
        {
            var registerMsg = new GalroLio.CorpServices.Mbs.RegisterMsg
            {
                providerId = Guid.Parse(RaConfig.Instance.ManagedSystemConfig.ProviderId),
                hardwareId = HardwareId.GetValue(),
                ComputerName = RaConfig.Instance.GetComputerName(),
                applicationID = "ra",
                BuildType = RaManagedSystemConfig.BuildType,
                BackupBuildVersion = RaConfigStatic.ProductVersion.ToString(),
                CommonUserMode = true,
                SupportedRemoteProtocols = ["bsp"],
                InstanceType = SystemInfo.VMInstanceEnum.Unknown,
                RaInfo = new GalroLio.CorpServices.Mbs.RaInfo()
                {
                    IsRunned = true,
                    SetupVersion = RaConfigStatic.ProductVersion.ToString()
                }
            };

            return JToken.FromObject(registerMsg);
        }

        private void OnPing(object obj)
        {
            var logPrefix = "SioMbs.OnPing";
            try
            {
                // The incoming ping object is changed in place and sent back, so any fields the
                // server sent come back to it untouched.
                var pingData = (JObject)obj;

                pingData[WireNames.PongTimeKey] = DateTimeOffset.UtcNow.ToString("o");
                try
                {
                    // A failure to read the session id is caught here so the pong still goes out
                    // without that field.
                    pingData[WireNames.SessionIdKey] = SessionId.Get();
                }
                catch (Exception ex)
                {
                    Log.Trace(logPrefix, ex);
                }

                var lastPingTime = ActivityMonitor.Instance().LastPingTime();
                if (lastPingTime.HasValue)
                {
                    // Whole seconds since the last recorded ping, by local time; with a last ping
                    // 90.7 s ago the value is 90. The field is left out when no ping is recorded.
                    pingData[WireNames.UptimeKey] = (long)DateTime.Now.Subtract(lastPingTime.Value).TotalSeconds;
                }

                SocketEmitter.Emit(this.socket, "rm-ping:response", pingData);
            }
            catch (Exception ex)
            {
                Log.Trace(logPrefix, ex);
            }
        }

        private void OnInvokeRequest(object arg)
        {
            var jArg = (JObject)arg;
            // Handlers run on worker threads so the socket event thread is not blocked by long
            // commands.
            var doInvokeThread = new Thread(() => this.DoInvoke(jArg));
            doInvokeThread.Start();
        }

        private void DoInvoke(JObject jArg)
        {
            var logPrefix = "SioMbs.OnInvokeRequest";
            var doInvokeThread = new Thread(() =>
            {
                try
                {
                    var method = jArg["method"].ToString();
                    switch (method)
                    {
                        case "ExecuteCommand":
                            var commandName = jArg["args"]["commandName"].ToString();
                            var commandArgs = string.Empty;
                            try
                            {
                                // Arguments are optional; when missing, the indexer yields null,
                                // the call throws, and the empty string is kept.
                                commandArgs = jArg["args"]["arguments"].ToString();
                            }
                            catch
                            {
                            }

                            // Password values in the arguments are masked before they are logged.
                            Log.Info($"{logPrefix}.{method}.{commandName}({this.com_providerServiceCrabSafePasswordRegex(commandArgs)})");
                            switch (commandName)
                            {
                                case "RaRequest":
                                    this.SendInvokeResult(jArg, this.OnAccessRequest(AccessRequestArgs.FromArgs(commandArgs)));
                                    break;
                                case "InstallApp":
                                    this.InstallApp(jArg, commandArgs);
                                    break;
                                case "ForceUpdate":
                                    this.ForceUpdate(jArg, commandArgs);
                                    break;
                                case "Uninstall":
                                    this.Uninstall(jArg, commandArgs);
                                    break;
                                case "EditAccount":
                                    this.EditAccount(jArg, commandArgs);
                                    break;
                                case "UpdateConfig":
                                    // The success reply is sent without waiting for the async call
                                    // to finish.
                                    this.sioMbsNotifier.StopSessionAsync();
                                    this.SendInvokeResult(jArg, MbsExecuteCommandResult.Success());
                                    break;
                                case "GetAsyncResult":
                                    this.GetAsyncResult(jArg, commandArgs);
                                    break;
                                default:
                                    this.SendRawInvokeResult(jArg, false, "Unknown command name");
                                    break;
                            }
                            break;
                        case "SendDiagnosticLog":
                            var profileName = jArg["args"]["profile"].ToString();
                            var message = jArg["args"]["message"].ToString();
                            Log.Info($"{logPrefix}.{method}.{profileName}");
                            this.SendLog(profileName, message);
                            this.SendRawInvokeResult(jArg, true, "Diagnostic log sent");
                            break;
                        case "RegenerateClientHID":
                            Log.Info(logPrefix + "." + method);
                            // Regenerating the hardware id is refused in boot restore mode.
                            if (HardwareId.IsBootRestoreMode)
                            {
                                this.SendInvokeResult(jArg, MbsExecuteCommandResult.NotSupportedForBootRestoreMode());
                                break;
                            }

                            var success = this.sioMbsNotifier.TryGetEndpoint(out var result);
                            this.SendRawInvokeResult(jArg, success, result);
                            break;
                        default:
                            this.SendRawInvokeResult(jArg, false, "Unknown method");
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Log.Trace(logPrefix, ex);
                    // Every failure still sends an error reply, so the server's call with this
                    // callId always gets an answer.
                    this.SendRawInvokeResult(jArg, false, ex.Message);
                }
            });
            doInvokeThread.Start();
        }

        private string com_providerServiceCrabSafePasswordRegex(string input)
        {
            // Non-greedy match, so each "Pass":"..." value is masked up to its first closing
            // quote.
            Regex rx = new Regex("\"Pass\":\"(.*?)\"");
            return rx.Replace(input, "\"Pass\":\"***\"");
        }

        private void SendInvokeResult(JObject jArg, MbsAccessResponse response)
        {
            // Only the None error code counts as success; the serialized response goes back either
            // way.
            this.SendRawInvokeResult(jArg, response.ErrorCode == MbsAccessErrorCodes.None, response.Serialize());
        }

        private void SendInvokeResult(JObject jArg, MbsExecuteCommandResult result)
        {
            this.SendRawInvokeResult(jArg, result.ResultCode == 0, result.Serialize());
        }

        private void SendInvokeResult(JObject jArg, MbsAsyncCommandResult result)
        {
            // An in-progress status is always sent as a result, not an error, so the server keeps
            // polling with the RequestId.
            this.SendRawInvokeResult(jArg, true, result.Serialize());
        }

        private void SendInvokeResult(JObject jArg, bool success, string result)
        {
            if (!success)
            {
                this.SendRawInvokeResult(jArg, false, result);
                return;
            }

            var resultJson = new JObject()
            {
                ["MethodName"] = jArg["args"]["commandName"].ToString(),
                ["StatusCode"] = 200,
                ["Result"] = result
            };
            this.SendRawInvokeResult(jArg, true, resultJson.ToString());
        }


        private void SendRawInvokeResult(JObject request, bool success, string message)
        {
            var logPrefix = LogPrefix + ".SendInvokeResult";
            try
            {
                JObject response = new JObject()
                {
                    ["method"] = request["method"],
                    [success ? "result" : "error"] = message,
                    ["channel"] = request["channel"],
                    ["callId"] = request["callId"]
                };

                SocketEmitter.Emit(this.socket, "rm-invoke:response", response);

                try
                {
                    Log.Info(logPrefix + ": " + GetResponseForLogs(message));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                Log.Trace(logPrefix + " on " + JsonConvert.SerializeObject(request), ex);
            }
        }

        private string GetResponseForLogs(string message)
        {
            // Masks query parameters that begin with "&k" along with up to two trailing '='
            // characters, so the values stay out of the log.
            Regex rx = new Regex("&k\\w+(=){0,2}");
            return rx.Replace(message, "&k***");
        }

        private MbsAccessResponse OnAccessRequest(AccessRequestArgs args)
        {
            try
            {
                // Exceptions are turned into an InternalError response so the caller still gets a
                // serialized reply.
                return UnattendedAccessManager.Instance().HandleManagedSystemRequest(args);
            }
            catch (Exception ex)
            {
                Log.Trace("SioMbs.OnAccessRequest", ex);
                return new MbsAccessResponse
                {
                    ErrorCode = MbsAccessErrorCodes.InternalError,
                    ErrorDetails = ex.Message
                };
            }
        }

        private void SendLog(string profileName, string message)
        {
            try
            {
                Log.Info($"{LogPrefix}.SendLog({profileName}, {message}");
                var text = $"Automatic diagnostic log. ProviderId {RaConfig.Instance.ManagedSystemConfig.ProviderId}; Computer: {RaConfig.Instance.GetComputerName()} ({HardwareId.GetValue()}){Environment.NewLine}{message}";
                var feedback = new UserDefinedFeedbackConfig()
                {
                    AttachLogs = true,
                    UserName = string.Empty,
                    Email = RaConfig.Instance.ManagedSystemConfig.Login,
                    Text = text,
                    PostToForum = false
                };
                ((FeedbackHelperBase)new ServiceFeedbackHelper()).SendReportAsync(feedback);
            }
            catch (Exception e)
            {
                Log.Trace("SioMbs.SendLog", e);
            }
        }

        private void InstallApp(JObject jArg, string commandArgs)
        {
            try
            {
                var installerArgs = JsonConvert.DeserializeObject<InstallAppParameters>(commandArgs);
                var appInstaller = new SetupRequest(installerArgs);
                Func<Task<InstallerResult>> installingTask = () => new UninstallRunner().Install(null, appInstaller);

                this.StartInstallingTask(jArg, appInstaller, installingTask);
            }
            catch (Exception e)
            {
                Log.Trace("SioMbs.InstallApp", e);
                this.SendInvokeResult(jArg, MbsExecuteCommandResult.InternalFailure());
            }
        }

        private void ForceUpdate(JObject jArg, string commandArgs)
        {
            try
            {
                var installerArgs = JsonConvert.DeserializeObject<InstallAppParameters>(commandArgs);
                var appInstaller = new SetupRequest(installerArgs);
                Func<Task<InstallerResult>> installingTask = () => new UninstallRunner().Update(UnattendedAccessManager.Instance().CloseClient, appInstaller);

                this.StartInstallingTask(jArg, appInstaller, installingTask);
            }
            catch (Exception e)
            {
                Log.Trace("SioMbs.RunForceUpdate", e);
                this.SendInvokeResult(jArg, MbsExecuteCommandResult.InternalFailure());
            }
        }

        private void Uninstall(JObject jArg, string commandArgs)
        {
            try
            {
                var appInstaller = new SetupRequest();
                Func<Task<InstallerResult>> uninstallingTask = () => new UninstallRunner().Uninstall(UnattendedAccessManager.Instance().CloseClient);

                this.StartInstallingTask(jArg, appInstaller, uninstallingTask);
            }
            catch (Exception e)
            {
                Log.Trace("SioMbs.UninstallApp", e);
                this.SendInvokeResult(jArg, MbsExecuteCommandResult.InternalFailure());
            }
        }

        private void StartInstallingTask(JObject jArg, SetupRequest appInstaller, Func<Task<InstallerResult>> installingTask)
        {
            // Shared gate for install, update and uninstall, so none of them runs in boot restore
            // mode.
            if (HardwareId.IsBootRestoreMode)
            {
                this.SendInvokeResult(jArg, MbsExecuteCommandResult.NotSupportedForBootRestoreMode());
                return;
            }

            if (!appInstaller.IsAsync)
            {
                // For a synchronous request the success reply is sent before the task starts; the
                // install outcome is never reported.
                this.SendInvokeResult(jArg, MbsExecuteCommandResult.Success());
                installingTask();
                return;
            }

            var asyncCommandResult = new MbsAsyncCommandResult()
            {
                RequestId = Guid.NewGuid().ToString("D")
            };

            var command = new PendingAsyncCall();
            lock (this.asyncCommandResults) { this.asyncCommandResults.Add(asyncCommandResult.RequestId, command); }

            // After the request's timeout, or as soon as the task completes and cancels the token,
            // the first reply is sent. It carries the final result if the task is done, otherwise
            // the RequestId to poll with. A timeout of 0 or below becomes 5000 ms.
            Task.Delay(this.GetSafeTimeout(appInstaller.Timeout), command.CancellationSource.Token)
                .ContinueWith(t => this.OnInstallingAsyncCommandCompleted(jArg, command, asyncCommandResult));

            Task.Run(async () =>
                {
                    // Progress reports are stored on the pending call so GetAsyncResult can return
                    // them.
                    appInstaller.ProgressChanged = progressState => command.ProgressState = progressState;
                    return await installingTask();
                })
                .ContinueWith(installTask => command.Complete(installTask.Status == TaskStatus.RanToCompletion
                    ? MbsExecuteCommandResult.FromAppInstallerResult(installTask.Result)
                    : MbsExecuteCommandResult.InternalFailure()));
        }

        private void GetAsyncResult(JObject jArg, string commandArgs)
        {
            var args = JsonConvert.DeserializeObject<GetAsyncResultParameters>(commandArgs);
            string requestId = args.RequestId;
            PendingAsyncCall command = null;
            if (!string.IsNullOrEmpty(requestId))
            {
                lock (this.asyncCommandResults) { this.asyncCommandResults.TryGetValue(requestId, out command); }
            }
            if (command == null)
            {
                this.SendInvokeResult(jArg, MbsExecuteCommandResult.InvalidRequestId());
                return;
            }

            if (command.IsCompleted)
            {
                this.SendInvokeResult(jArg, command.Result);
                return;
            }

            var timeoutMilliseconds = args.TimeoutMilliseconds;

            // A poll waits up to its timeout or until completion, whichever comes first, then
            // answers with either the final result or the current progress.
            Task.Delay(this.GetSafeTimeout(timeoutMilliseconds), command.CancellationSource.Token)
                .ContinueWith(t => this.OnInstallingAsyncCommandCompleted(jArg, command, new MbsAsyncCommandResult()
                {
                    RequestId = requestId,
                    ProgressState = command.ProgressState
                }));
        }

        private int GetSafeTimeout(int timeoutMilliseconds)
        {
            const int defaultTimeoutMilliseconds = 5000;

            // Zero or negative values become 5000 ms; a value of 2000 stays 2000.
            return (timeoutMilliseconds <= 0) ? defaultTimeoutMilliseconds : timeoutMilliseconds;
        }

        private void OnInstallingAsyncCommandCompleted(JObject jArg, PendingAsyncCall command, MbsAsyncCommandResult asyncCommandResult)
        {
            // When the call is still running, only progress is sent and the entry is kept for
            // later polls.
            if (!command.IsCompleted)
            {
                this.SendInvokeResult(jArg, asyncCommandResult);
                return;
            }

            this.SendInvokeResult(jArg, command.Result);
            // The entry is removed after the final result goes out, so a later poll with the same
            // id gets "Invalid request ID".
            command.CancellationSource.Dispose();
            lock (this.asyncCommandResults) { this.asyncCommandResults.Remove(asyncCommandResult.RequestId); }
        }

        private void EditAccount(JObject jArg, string commandArgs)
        {
            JaldaNo.RmEditAccountCredentials credentials;

            try
            {
                var editAccountArgs = JsonConvert.DeserializeObject<JaldaNo.RmEditAccountArgs>(commandArgs);
                credentials = editAccountArgs.Credentials;
                
                if (editAccountArgs.Credentials == null)
                {
                    this.SendInvokeResult(jArg, MbsExecuteCommandResult.Failure("Missing credentials"));
                    return;
                }
            }
            catch (Exception)
            {
                this.SendInvokeResult(jArg, MbsExecuteCommandResult.Failure("Cannot deserialize parameters"));
                return;
            }
            
            try
            {
                // The credentials are saved to storage only after the notifier reports success;
                // the reply is sent from the callback in either case.
                sioMbsNotifier.StartSessionAsync(credentials.Login, credentials.Pass, new StatusHandler((success, error) =>
                {
                    this.SendInvokeResult(jArg, success ? new MbsExecuteCommandResult() : MbsExecuteCommandResult.Failure("Method execution failed"));
                    if (success)
                    {
                        CorpOsObjects.Storage.SaveBackupCredentials(RaConfig.Instance.ManagedSystemConfig.ProviderId, Tuple.Create(credentials.Login, credentials.Pass));
                    }
                }), true);
            }
            catch(Exception e)
            {
                Log.Trace("SioMbs.EditAccount", e);
                this.SendInvokeResult(jArg, MbsExecuteCommandResult.Failure(e.Message));
            }
        }

        public void Dispose()
        {
            this.ReleaseResources(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void ReleaseResources(bool disposing)
        {
            // Guards against disposing the reconnector twice.
            if (this.disposed)
                return;

            this.disposed = true;

            if (disposing)
            {
                this.mbsConnector.Dispose();
            }
        }
        private void OnMbsSelectorReconnect()
        {
            Log.Info("Managed system service reconnection attempt...");
            this.Connect();
        }
    }
}
