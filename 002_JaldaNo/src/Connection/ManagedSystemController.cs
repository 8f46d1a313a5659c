using Abstractions;
using C;
using GalroLio.Common;
using GalroLio.Common.ManagedSystem;
using GalroLio.Common.ManagedSystem.SettingsService;
using GalroLio.CorpServices;
using E;
using e;
using f;
using G;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Connection
{
    public class ManagedSystemController : ITransferSession
    {
        /// <summary>Component name used in log messages.</summary>
        private const string ComponentName = "RaManagedSystem";

        /// <summary>Synchronization object.</summary>
        private readonly object stateLock = new object();
        /// <summary>Synchronization object.</summary>
        private readonly object socketLock = new object();

        /// <summary>Hardware id watcher.</summary>
        private readonly HidWatcher hidWatcher = new HidWatcher();
        /// <summary>Settings service.</summary>
        private readonly SettingsServiceClient settingsService = new SettingsServiceClient();
        /// <summary>Rest client for client telemetry.</summary>
        private readonly MsRestClient restClient = new MsRestClient();
        /// <summary>Gate tracking a running session.</summary>
        private readonly ConnectionGate sessionGate = new ConnectionGate(false);
        /// <summary>Backoff interval between registration attempts</summary>
        private readonly BackoffPolicy retryPolicy = new BackoffPolicy(0, TimeSpan.Zero, 900000, false);
        /// <summary>Backoff interval between hard HTTP errors</summary>
        private readonly BackoffPolicy httpErrorPolicy = new BackoffPolicy(0, TimeSpan.Zero, 14400000, false);

        /// <summary>Socket.io interface.</summary>
        private MbsSocketService socket;
        /// <summary>Notification client.</summary>
        private NotificationClient notificationClient;
        /// <summary>Service cancellation token.</summary>
        private CancellationTokenSource sessionCts;

        /// <summary>Delegate to get notified on receiving new settings.</summary>
        public RaConfig.ConfigChangedDelegate ConfigChanged;

        /// <summary>Listener for hid change</summary>
        public HidWatcher.HidChangedHandler HidChanged;

        /// <summary>Backing field for singleton instance.</summary>
        private static ManagedSystemController instance;

        /// <summary>True once the client start has been sent, else false.</summary>
        private bool clientStartSent;

        /// <summary>Singleton instance access.</summary>
        public static ManagedSystemController Instance
        {
            // The lazy creation has no lock, so two threads reading this at the same time before
            // the first access can each build a separate controller.
            get
            {
                if (instance == null)
                {
                    instance = new ManagedSystemController();
                }
                return instance;
            }
        }

        /// <summary>Initializes the system.</summary>
        public void Initialize()
        {
            HandleBootRestore();
            LogState();
            StartIfNeeded();
        }

        /// <summary>Terminates the system.</summary>
        public void Stop()
        {
            StopManagedSystem();
        }

        /// <summary>Starts the managed system if its connect condition holds.</summary>
        private void StartIfNeeded()
        {
            if (RaConfig.Instance.ManagedSystemConnectCondition)
            {
                StartManagedSystem();
            }
        }

        /// <summary>Starts the managed system.</summary>
        private void StartManagedSystem()
        {
            lock (stateLock)
            {
                try
                {
                    // The notification client is created once and its handlers are attached only
                    // then. A restart reuses the existing client and does not attach the handlers
                    // a second time.
                    if (notificationClient == null)
                    {
                        notificationClient = new NotificationClient();
                        notificationClient.A(new EventHandler(OnClientStartRequested));
                        notificationClient.B(new EventHandler(OnSettingsUpdateRequested));
                    }
                    else
                    {
                        notificationClient.A();
                    }
                    Task.Run(new Action(OnInitNeeded));
                    // Guards the hid handler so it is registered only once across repeated starts.
                    if (!hidWatcher.A())
                    {
                        hidWatcher.A(new HidWatcher.HidChangedHandler(OnHidChanged));
                    }
                }
                catch (Exception ex)
                {
                    Log.Trace("RaManagedSystem.Start", ex);
                }
            }
        }

        /// <summary>Stops the managed system.</summary>
        private void StopManagedSystem()
        {
            lock (stateLock)
            {
                try
                {
                    // The token source may already be disposed by EndSession, so any exception
                    // from Cancel is swallowed. Shutdown then goes ahead regardless.
                    sessionCts?.Cancel();
                }
                catch { }
                hidWatcher.a();
                TerminateSio();
                notificationClient?.Dispose();
                notificationClient = null;
            }
        }

        /// <summary>Configuration change event handler.</summary>
        public void OnConfigChanged(ConfigChangeEventArgs args)
        {
            try
            {
                // Only these two config changes re-evaluate the connect condition. Any other
                // change is ignored.
                if (args.ads || args.adT)
                {
                    LogState();
                    if (RaConfig.Instance.ManagedSystemConnectCondition)
                    {
                        StartManagedSystem();
                        return;
                    }
                    StopManagedSystem();
                }
            }
            catch (Exception ex)
            {
                Log.Trace("RaManagedSystem.OnConfigChanged", ex);
            }
        }

        /// <summary>Disconnects the socket.io session.</summary>
        public void NotifySocket()
        {
            socket?.Disconnect();
        }

        /// <summary>Handle boot restore special case.</summary>
        private void HandleBootRestore()
        {
            if (!HardwareId.IsBootRestoreMode)
            {
                return;
            }
            // In boot-restore mode the credentials are cleared only when a host id is present or
            // absent but the stored active flag disagrees with it. When both agree, nothing is
            // changed.
            Guid? hostId = MsRestClient.a();
            if (hostId.HasValue && RaConfig.Instance.ManagedSystemConfig.IsActive)
            {
                return;
            }
            if (!hostId.HasValue && !RaConfig.Instance.ManagedSystemConfig.IsActive)
            {
                return;
            }

            // Have mismatch, clear any credentials
            RaConfig.Instance.ManagedSystemConfig.Init(null, hostId, MsConnectResponse.MsAccountType.None, null, null);
            RaConfig.Instance.Save();
        }

        /// <summary>Log changes in manged system state.</summary>
        private void LogState()
        {
            Log.Info($"ManagedSystem state resolved: {RaConfig.Instance.ManagedSystemConnectCondition} (active={RaConfig.Instance.ManagedSystemConfig.IsActive}, "
                            + $"incomingConnections={!RaConfig.Instance.ServerConfig.PreventIncomingConnection}");
        }

        /// <summary>Starts sio.</summary>
        private void InitSio(bool restart = true)
        {
            lock (socketLock)
            {
                try
                {
                    // By default the existing socket is torn down first, so at most one socket
                    // instance is ever held.
                    if (restart)
                    {
                        TerminateSio();
                    }
                    socket = new MbsSocketService(this);
                    socket.Connect();
                }
                catch (Exception ex)
                {
                    Log.Trace("RaManagedSystem.InitSio", ex);
                }
            }
        }

        /// <summary>Stops sio.</summary>
        private void TerminateSio()
        {
            lock (socketLock)
            {
                try
                {
                    socket?.Terminate();
                    socket?.Dispose();
                    socket = null;
                }
                catch (Exception ex)
                {
                    Log.Trace("RaManagedSystem.TerminateSio", ex);
                }
            }
        }

        /// <summary>Updates the managed system account.</summary>
        public async Task StartSessionAsync(string login, string password, StatusHandler statusHandler, bool retry)
        {
            string method = "RaManagedSystem.UpdateAccount";
            Log.Info(method);

            // Prepare for session close
            BeginSession();
            bool registered = false;
            string error = null;
            bool firstAttempt = true;

            // Attempt registration
            try
            {
                var request = new AccountUpdateRequest(login, password);
                RetryLoop retryLoop = null;
                while (true)
                {
                    bool authLost = false;
                    try
                    {
                        // Attempt account registration
                        registered = await notificationClient.A(request, sessionCts.Token);
                    }
                    catch (RetryableServiceException ex)
                    {
                        // Registration failed
                        error = ex.a();
                        Log.Warning(method + ": " + error);
                        authLost = ex.A();
                    }
                    // The status handler and the auth-lost report fire only on the first attempt.
                    // Later retries stay silent so a waiting caller is released exactly once.
                    if (firstAttempt)
                    {
                        // Report the first attempt
                        firstAttempt = false;
                        statusHandler?.Invoke(registered, error);
                        if (authLost)
                        {
                            await SendClientAuthLostAsync();
                        }
                    }
                    // With retry false there is exactly one attempt. That is how the blocking
                    // authenticator uses this method, since it waits for the first statusHandler
                    // call.
                    if (registered || sessionCts.IsCancellationRequested || !retry)
                    {
                        break;
                    }

                    // Start retry timeout as necessary
                    EnsureRetryLoop(ref retryLoop, retryPolicy, method);

                    // Wait for retry
                    if (await retryLoop.A(sessionCts.Token))
                    {
                        continue;
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                Log.Trace(method, ex);
            }

            // Status check
            bool cancelled = sessionCts.IsCancellationRequested;

            // Handle socket.io session
            EndSession();
            // The settings fetch runs only after a registration that succeeded and was not
            // cancelled. A failed or superseded attempt leaves the current settings as they are.
            if (!registered || cancelled) return;

            // Get latest settings
            await StopSessionAsync();
        }

        /// <summary>Refresh the outdated configuration.</summary>
        public async Task StopSessionAsync()
        {
            string method = "RaManagedSystem.UpdateConfig";
            Log.Info(method);
            BeginSession();
            bool transientError = false;
            try
            {
                RetryLoop retryLoop = null;
                while (true)
                {
                    string accessToken = null;
                    bool authLost = false;
                    try
                    {
                        // Request credentials
                        accessToken = await notificationClient.A(sessionCts.Token);
                    }
                    catch (RetryableServiceException ex)
                    {
                        // Access token request failed
                        Log.Warning(method + ": " + ex.a());
                        authLost = ex.A();
                    }
                    // An empty token after cancellation ends the loop with no retry. Otherwise the
                    // failure counts as transient and goes on to the retry wait.
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        if (sessionCts.IsCancellationRequested)
                        {
                            break;
                        }
                        Log.Warning(method + ": failed to get access token");
                        transientError = true;
                        if (authLost)
                        {
                            await SendClientAuthLostAsync();
                        }
                    }
                    else
                    {
                        try
                        {
                            // Get latest settings data
                            MsSettingsResponse response = await settingsService.A(accessToken, sessionCts.Token);
                            if (response != null && !string.IsNullOrEmpty(response.Body))
                            {
                                Log.Info(method + ": got new settings data");
                                ApplySettings(response);
                            }
                            break;
                        }
                        catch (HttpServiceException ex)
                        {
                            // Failed
                            Log.Warning(method + ": " + ex.A());
                            // A 404 is treated as non-transient and falls back to the much longer
                            // hard-error backoff of 14400000. Every other HTTP failure retries on
                            // the registration backoff of 900000.
                            transientError = ex.alB != HttpStatusCode.NotFound;
                        }
                    }
                    BackoffPolicy policy = transientError ? retryPolicy : httpErrorPolicy;
                    EnsureRetryLoop(ref retryLoop, policy, method);
                    if (await retryLoop.A(sessionCts.Token))
                    {
                        continue;
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                Log.Trace(method, ex);
            }
            EndSession();
        }

        /// <summary>Merges the settings metadata into the received settings and imports them.</summary>
        private void ApplySettings(MsSettingsResponse response)
        {
            string json = response.Body;
            JObject root = JObject.Parse(json);
            if (root != null)
            {
                // The settings-service metadata is always written under
                // ManagedSystemConfig.SettingsServiceData, even when the received body had no such
                // section. Existing keys in that section are kept and only this one key is
                // replaced.
                if (root["ManagedSystemConfig"] == null)
                {
                    root["ManagedSystemConfig"] = new JObject();
                }
                JToken managedSystemConfig = root["ManagedSystemConfig"];
                string key = "SettingsServiceData";
                JObject metadata = new JObject();
                metadata.Add("LastModified", response.LastModified);
                metadata.Add("SourceName", response.Name);
                managedSystemConfig[key] = metadata;
                json = root.ToString(Newtonsoft.Json.Formatting.None);
            }
            ConfigPayload payload = new ConfigPayload();
            // Listeners are notified only when the import succeeds.
            if (!RaConfig.Instance.ImportFromJson(json))
            {
                return;
            }
            ConfigChanged?.Invoke(payload.A());
        }

        /// <summary>Cancels any running session, waits for it to end and prepares a new one.</summary>
        private void BeginSession()
        {
            // A session that is still running is cancelled and then polled every 200 ms until its
            // gate clears, and only after that is its token source disposed. Disposing it earlier
            // would hand the running loop a disposed source when it checks for cancellation.
            if (sessionGate.A() && sessionCts != null)
            {
                if (!sessionCts.IsCancellationRequested)
                {
                    sessionCts.Cancel();
                }

                while (sessionGate.A())
                {
                    C.ActivityMonitor.e().a(200).Wait();
                }
                sessionCts?.Dispose();
            }
            // The gate is set and the new token source is created only after the old session has
            // drained. Registration and settings refresh share this gate, so only one of them runs
            // at a time, and starting either one cancels the other.
            sessionGate.B();
            sessionCts = new CancellationTokenSource();
        }

        /// <summary>Terminates any current session.</summary>
        private void EndSession()
        {
            if (sessionCts != null)
            {
                sessionCts.Dispose();
                sessionCts = null;
            }
            sessionGate.b();
        }

        /// <summary>Start a retry loop instance as necessary.</summary>
        private void EnsureRetryLoop(ref RetryLoop retryLoop, BackoffPolicy policy, string operation)
        {
            // The loop is rebuilt only when the policy changes between iterations. That way the
            // backoff keeps growing across repeated failures of the same kind, and it restarts
            // when the kind of error switches.
            if (retryLoop == null || !retryLoop.vg.A(policy))
            {
                retryLoop = new RetryLoop(policy);
                retryLoop.vH += (attempt) =>
                {
                    Log.Info(operation + " failed, retry in " + attempt.A());
                };
            }
        }

        /// <summary>Regenerates the hardware id.</summary>
        public bool TryGetEndpoint(out string hardwareId)
        {
            // The old-hid backup and the notification-client update run only when a new id was
            // actually produced. Listeners are notified either way, and on a separate task.
            bool regenerated = HardwareId.Regenerate(out hardwareId);
            if (regenerated)
            {
                // Save generated hid as old hid
                GalroLio.CorpServices.CorpOsObjects.Storage.SaveBackupHidExt(RaConfig.Instance.ManagedSystemConfig.ProviderId, HardwareId.GetValue(), true);
                notificationClient?.c();
            }

            Task.Run(new Action(RaiseHidChanged));
            return regenerated;
        }

        /// <summary>Registers for new settings.</summary>
        public void Close()
        {
            try
            {
                SendClientStart();
                // When no stored identity is present, registration is tried once with the backup
                // credentials. If those are missing or incomplete, the code goes straight to a
                // settings refresh.
                if (string.IsNullOrEmpty(notificationClient.B()) && string.IsNullOrEmpty(notificationClient.a()))
                {
                    Tuple<string, string> access = GalroLio.CorpServices.CorpOsObjects.Storage.GetBackupCredentials(RaConfig.Instance.ManagedSystemConfig.ProviderId);
                    if (access != null && !string.IsNullOrEmpty(access.Item1) && !string.IsNullOrEmpty(access.Item2))
                    {
                        // Neither this call nor the one below is awaited. Errors inside them are
                        // logged within the methods themselves.
                        StartSessionAsync(access.Item1, access.Item2, null, false);
                        return;
                    }
                }

                StopSessionAsync();
            }
            catch (Exception ex)
            {
                Log.Trace("RaManagedSystem.OnClientRegistered", ex);
            }
        }

        /// <summary>Instance synchronization object.</summary>
        private readonly object clientStartLock = new object();

        /// <summary>Send telemetry indicating we start.</summary>
        public void SendClientStart()
        {
            // Shares clientStartLock with the auth-lost wait. The flag is set only when the send
            // does not throw.
            lock (clientStartLock)
            {
                try
                {
                    restClient.a(notificationClient.b(), null);
                    clientStartSent = true;
                }
                catch (MsRestException ex)
                {
                    Log.Warning("MsRest.SendClientStart: " + ex.Message);
                }
                catch (Exception ex)
                {
                    Log.Trace("RaManagedSystem.SendClientStart", ex);
                }
            }
        }

        /// <summary>Sends telemetry indicating the authorization was lost.</summary>
        public async Task SendClientAuthLostAsync()
        {
            // Auth-lost telemetry is held back, polling every 200 ms, until client start has been
            // sent. This keeps the two reports in that order. If client start never succeeds, the
            // wait ends without a report once the running session is cancelled.
            CancellationToken cancelToken = sessionCts?.Token ?? CancellationToken.None;
            while (true)
            {
                System.Threading.Monitor.Enter(clientStartLock);
                try
                {
                    if (clientStartSent) break;
                }
                finally
                {
                    System.Threading.Monitor.Exit(clientStartLock);
                }
                if (cancelToken.IsCancellationRequested)
                {
                    return;
                }
                C.ActivityMonitor.e().a(200).Wait();
            }

            try
            {
                await restClient.b(notificationClient.a());
            }
            catch (MsRestException ex)
            {
                Log.Warning("MsRest.SendClientAuthLost: " + ex.Message);
            }
            catch (Exception ex)
            {
                Log.Trace("RaManagedSystem.SendClientAuthLost", ex);
            }
        }

        /// <summary>Client start requested event handler.</summary>
        private void OnClientStartRequested(object sender, EventArgs args)
        {
            SendClientStart(); // sync
            AppUpdater.A(ExternalRequestType.MsSettingsRegistration, null);
        }

        /// <summary>Settings update requested event handler.</summary>
        private void OnSettingsUpdateRequested(object sender, EventArgs args)
        {
            StopSessionAsync();
        }

        /// <summary>True if registered, else false.</summary>
        public bool IsRegistered =>
            !string.IsNullOrEmpty(notificationClient.B());

        /// <summary>Init request triggered.</summary>
        private void OnInitNeeded()
        {
            InitSio(true);
        }

        /// <summary>Hid changed event handler.</summary>
        private void OnHidChanged()
        {
            Log.Info("RaManagedSystem.OnHidChanged");
            Task.Run(new Action(ReconnectAfterHidChange));
        }

        /// <summary>Restarts sio and notifies listeners about the hid change.</summary>
        private void ReconnectAfterHidChange()
        {
            // The socket restarts before listeners hear about the hid change, so they see a
            // connection that already uses the new id.
            InitSio(true);
            HidChanged?.Invoke();
        }

        /// <summary>Notifies listeners about the hid change.</summary>
        private void RaiseHidChanged()
        {
            HidChanged?.Invoke();
        }
    }
}
