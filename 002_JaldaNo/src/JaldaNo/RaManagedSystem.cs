#nullable enable
using GalroLio.Common;
using GalroLio.CommonHelpers.Retry;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using GalroLio.Common.LocalSettings;
using GalroLio.CommonHelpers;
using GalroLio.Common.ManagedSystem;
using GalroLio.Common.ManagedSystem.OAuth2;
using GalroLio.CorpServices;

namespace JaldaNo
{
    /// <summary>
    /// Represents an MS system thar does connection with MBS and interacts with MS.
    /// </summary>
    /// <remarks>
    /// Currently, just one ManagedSystem instance can take place.
    /// </remarks>
    public class RaManagedSystem : ISioMbsEventsHandler
    {
        #region Class variables

        /// <summary>
        /// Returned as the Instance singleton; the notes below assume every caller shares that one
        /// object.
        /// </summary>
        private const string ClsName = nameof(RaManagedSystem);

        private readonly object _startStopLock = new object();
        private readonly object _sioLock = new object();
        private SioMbs? _sioMbs = null;

        private readonly MsHardwareId _hid = new MsHardwareId();          // We need to re-read HID on changes - we create it here
        private readonly SettingsService.MsSettings _settings = new SettingsService.MsSettings();
        private MsTokensManager? _tokensManager = null;
        private readonly MsRest _mainRest = new MsRest();

        private readonly StateLocker _webServicesInProgress = new StateLocker(false);
        private CancellationTokenSource? _webServicesCancellationControl = null;
        /// <summary>
        /// Used after token failures and after settings errors other than 404, and between
        /// account-update attempts.
        /// </summary>
        private readonly RetryStrategy _webServicesFrequentRetryStrategy = new RetryStrategy(0, new TimeSpan(0, 0, 0, 0), 15 * 60 * 1000, false);    // After each attempt: 15m
        /// <summary>
        /// Used only when the settings request fails with 404 (NotFound).
        /// </summary>
        private readonly RetryStrategy _webServicesRareRetryStrategy = new RetryStrategy(0, new TimeSpan(0, 0, 0, 0), 4 * 3600 * 1000, false);     // After each attempt: 4h

        private readonly object _onClientStartLocker = new object();

        #endregion

        public RaManagedSystem() { }

        #region Start/Stop

        private static RaManagedSystem? _instance = null;
        /// <summary>
        /// Created lazily on first access.
        /// </summary>
        public static RaManagedSystem Instance
        {
            get
            {
                _instance ??= new RaManagedSystem();
                return _instance;
            }
        }

        /// <summary>
        /// State is restored before logging and before the connect check, so both read the restored
        /// active flag.
        /// </summary>
        public void OnStart()
        {
            RestoreState();
            LogState();
            ConditionalStart();
        }

        public void OnStop()
        {
            Terminate();
        }

        private void ConditionalStart()
        {
            if (RaConfig.Instance.ManagedSystemConnectCondition)
            {
                Start();
            }
        }

        private void Start()
        {
            lock (_startStopLock)
            {
                try
                {
                    // Handlers are attached only when the manager is created. A restart on the
                    // same manager only reloads it, so subscriptions are never doubled. Terminate
                    // nulls it, so the next Start creates a new manager and subscribes again.
                    if (_tokensManager == null)
                    {
                        _tokensManager = new MsTokensManager();
                        // Every new access token reports a client start, which also lets a pending
                        // OnClientAuthLostAsync proceed.
                        _tokensManager.OnNewAccessToken += (o, args) =>
                            {
                                SendClientStart();

                                // HB requests
                                ExternalRequests.Generate(ExternalRequestType.MsHealthBreachState);        // Service -> GUI
                            };

                        // The download is not awaited, so the token manager's event is not blocked
                        // by the retry loop.
                        _tokensManager.OnRefreshTokenExternalChange += (o, args) =>
                            {
                                _ = UpdateConfigAsync();
                            };
                    }
                    else
                    {
                        _tokensManager.Reload();
                    }

                    // Runs outside _startStopLock so Start does not block on the connection;
                    // InitSio serializes on _sioLock.
                    Task.Run(() => InitSio());

                    // The watcher is started once. Terminate stops it, so a later Start can start
                    // it again.
                    if (!_hid.IsWatcherStarted)
                    {
                        _hid.StartWatcher(() =>
                            {
                                Logger.Notice($"{ClsName}.{nameof(OnHidChanged)}");

                                // The connection is rebuilt before subscribers hear of the change,
                                // and off the watcher's callback thread.
                                Task.Run(() =>
                                    {
                                        InitSio();

                                        OnHidChanged?.Invoke();
                                    }
                                );
                            }
                        );
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"{ClsName}.{nameof(Start)}", e);
                }
            }
        }

        private void Terminate()
        {
            lock (_startStopLock)
            {
                // Cancelling first lets a running account or config loop leave its retry delay.
                // The empty catch covers an ObjectDisposedException when WebRequestStop disposes
                // the source at the same moment.
                try
                {
                    _webServicesCancellationControl?.Cancel();
                }
                catch
                { }

                _hid.StopWatcher();

                TerminateSio();

                _tokensManager?.Dispose();
                _tokensManager = null;
            }
        }

        #endregion

        public void OnConfigChanged(RaConfigChanges configChanges)
        {
            try
            {
                // Only these two flags matter. Start while already running reloads the tokens and
                // rebuilds the connection.
                if (configChanges.ManagedSystemConnectionConditionChanged || configChanges.ManagedSystemReconnectionRequired)
                {
                    LogState();
                    if (RaConfig.Instance.ManagedSystemConnectCondition)
                    {
                        Start();
                    }
                    else
                    {
                        Terminate();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.{nameof(OnConfigChanged)}", e);
            }
        }

        public void OnPowerResume()
        {
            _sioMbs?.OnPowerResume();
        }

        #region Private

        /// <summary>
        /// In boot-restore mode the active flag is realigned with the owner ID in storage. When
        /// both agree (owner and active, or neither), nothing changes. Otherwise the config is
        /// re-initialised with the stored owner, which may be null, as a Personal account and
        /// saved.
        /// </summary>
        private void RestoreState()
        {
            //Force import IsActive flag from storage on Corp boot
            if (HardwareId.IsBootRestoreMode)
            {
                Guid? ownerId = MsRest.GetOwnerIdFromStorage();
                if (ownerId.HasValue && RaConfig.Instance.ManagedSystemConfig.IsActive)
                {
                    return;
                }

                if (!ownerId.HasValue && !RaConfig.Instance.ManagedSystemConfig.IsActive)
                {
                    return;
                }

                RaConfig.Instance.ManagedSystemConfig.Init(null, ownerId, MsConnectResponse.MsAccountType.Personal, null, null);
                RaConfig.Instance.Save();
            }
        }

        private void LogState()
        {
            Logger.Notice($"ManagedSystem state resolved: {RaConfig.Instance.ManagedSystemConnectCondition} (active={RaConfig.Instance.ManagedSystemConfig.IsActive}, incomingConnections={!RaConfig.Instance.ServerConfig.PreventIncomingConnection}");
        }

        private void InitSio(bool forceReconnect = true)
        {
            // TerminateSio takes the same lock again; Monitor locks are re-entrant, so this does
            // not deadlock.
            lock (_sioLock)
            {
                try
                {
                    if (forceReconnect)
                    {
                        TerminateSio();
                    }

                    _sioMbs = new SioMbs(this);    // SIO Thread is started inside
                    _sioMbs.EnsureRegister();
                }
                catch (Exception e)
                {
                    Logger.Error($"{ClsName}.{nameof(InitSio)}", e);
                }
            }
        }

        /// <summary>
        /// Terminate runs before Dispose. Nulling afterwards makes OnPowerResume a no-op until the
        /// next InitSio.
        /// </summary>
        private void TerminateSio()
        {
            lock (_sioLock)
            {
                try
                {
                    _sioMbs?.Terminate();
                    _sioMbs?.Dispose();
                    _sioMbs = null;
                }
                catch (Exception e)
                {
                    Logger.Error($"{ClsName}.{nameof(TerminateSio)}", e);
                }
            }
        }

        /// <summary>
        /// WebRequestStart cancels any other running web operation, including a config download,
        /// and waits for it to end. With retriesEnable false there is exactly one attempt. On
        /// success without cancellation it chains into UpdateConfigAsync.
        /// </summary>
        public async Task UpdateAccountAsync(string userName, string password, OnUpdateAccountCompleted ? onUpdateAccountCompleted, bool retriesEnable)
        {
            string procName = $"{ClsName}.UpdateAccount";
            Logger.Notice(procName);

            WebRequestStart();

            bool isSuccess = false;

            string? updateAccountError = null;
            bool isFirstAttempt = true;

            try
            {
                MsCredentials credentials = new MsCredentials(userName, password);

                RetryController? retryController = null;
                while (true)
                {
                    bool isFinalError = false;

                    try
                    {
                        isSuccess = await _tokensManager!.UpdateAccountAsync(credentials, _webServicesCancellationControl!.Token);
                    }
                    catch (MsTokenException e)
                    {
                        updateAccountError = e.ToLogString();
                        Logger.Error($"{procName}: {updateAccountError}");

                        // Lost authorization is acted on only after the first attempt; later
                        // attempts just retry.
                        isFinalError = e.StateAuthLost;
                    }

                    // onUpdateAccountCompleted event fires only after the first attempt
                    if (isFirstAttempt)
                    {
                        isFirstAttempt = false;

                        if (onUpdateAccountCompleted != null)
                        {
                            onUpdateAccountCompleted(isSuccess, updateAccountError);
                        }

                        if (isFinalError)
                        {
                            await OnClientAuthLostAsync();
                        }
                    }

                    if (isSuccess || _webServicesCancellationControl.IsCancellationRequested || !retriesEnable)
                    {
                        break;
                    }

                    // A false result from the delay, including on cancellation, ends the loop.
                    EnsureWebRequestRetryController(ref retryController, _webServicesFrequentRetryStrategy, procName);
                    if (!await retryController.RetryDelayAsync(_webServicesCancellationControl.Token))
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(procName, e);
            }

            // Read before WebRequestStop, which disposes and nulls the source.
            bool isCanceled = _webServicesCancellationControl.IsCancellationRequested;
            WebRequestStop();

            if (isSuccess && !isCanceled)
            {
                await UpdateConfigAsync();
            }
        }

        /// <summary>
        /// No token: retry after 15m, with an auth-lost report on every such round when the error
        /// says so. 404: retry after 4h. Other settings errors: 15m. An empty or missing body still
        /// counts as success and imports nothing.
        /// </summary>
        public async Task UpdateConfigAsync()
        {
            string procName = $"{ClsName}.UpdateConfig";
            Logger.Notice(procName);

            WebRequestStart();

            try
            {
                RetryController? retryController = null;
                while (true)
                {
                    string? accessToken = null;
                    bool authLost = false;
                    try
                    {
                        accessToken = await _tokensManager!.GetAccessTokenAsync(_webServicesCancellationControl!.Token);
                    }
                    catch (MsTokenException e)
                    {
                        Logger.Error($"{procName}: {e.ToLogString()}");
                        authLost = e.StateAuthLost;
                    }

                    bool frequentRetryStrategy = false;
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        if (_webServicesCancellationControl.IsCancellationRequested)
                        {
                            break;
                        }

                        Logger.Error($"{procName}: failed to get access token");
                        frequentRetryStrategy = true;

                        if (authLost)
                        {
                            await OnClientAuthLostAsync();
                        }
                    }
                    else
                    {
                        try
                        {
                            SettingsService.MsSettingsResponse? settingsResponse = await _settings.GetDataWithCheckAsync(accessToken, _webServicesCancellationControl.Token);
                            if (settingsResponse != null && !string.IsNullOrEmpty(settingsResponse.Body))
                            {
                                Logger.Notice($"{procName}: got new settings data");
                                ImportDownloadedConfig(settingsResponse);
                            }

                            // success, no retries
                            break;
                        }
                        catch (SettingsService.MsSettingsException e)
                        {
                            Logger.Error($"{procName}: {e.ToLogString()}");
                            frequentRetryStrategy = (e.HttpStatusCode != HttpStatusCode.NotFound);
                        }
                    }

                    // A change of strategy replaces the controller, so its retry state starts
                    // again.
                    RetryStrategy retryStrategy = (frequentRetryStrategy ? _webServicesFrequentRetryStrategy : _webServicesRareRetryStrategy);

                    EnsureWebRequestRetryController(ref retryController, retryStrategy, procName);

                    if (!await retryController.RetryDelayAsync(_webServicesCancellationControl.Token))
                    {
                        break;
                    }

                    accessToken = null;
                }
            }
            catch (Exception e)
            {
                Logger.Error(procName, e);
            }

            WebRequestStop();
        }

        /// <summary>
        /// Adds ManagedSystemConfig.SettingsServiceData with LastModified and SourceName, creating
        /// ManagedSystemConfig if absent. Example: {"A":1} becomes
        /// {"A":1,"ManagedSystemConfig":{"SettingsServiceData":{"LastModified":…,"SourceName":…}}}.
        /// Parse throws on non-object JSON; that exception reaches UpdateConfigAsync's outer catch
        /// and ends its loop without a retry.
        /// </summary>
        private void ImportDownloadedConfig(SettingsService.MsSettingsResponse response)
        {
            //Add settings file metadata
            string downloaded = response.Body;
            Newtonsoft.Json.Linq.JObject? jObject = Newtonsoft.Json.Linq.JObject.Parse(downloaded);
            if (jObject != null)
            {
                jObject["ManagedSystemConfig"] ??= new Newtonsoft.Json.Linq.JObject();
                Newtonsoft.Json.Linq.JToken managedSystemConfigJToken = jObject["ManagedSystemConfig"]!;
                managedSystemConfigJToken["SettingsServiceData"] = new Newtonsoft.Json.Linq.JObject
                                                                                                        {
                                                                                                            { nameof(SettingsService.MsSettingsMetadataResponse.LastModified) , response.LastModified },
                                                                                                            { "SourceName" , response.Name }
                                                                                                        };
                downloaded = jObject.ToString(Newtonsoft.Json.Formatting.None);
            }

            // Created before ImportFromJson; its changes are read only after the import.
            RaConfigChangesControl changesControl = new RaConfigChangesControl();

            bool needApplyConfig = RaConfig.Instance.ImportFromJson(downloaded);
            // Nothing to apply, so OnImportConfig is not raised.
            if (!needApplyConfig)
            {
                return;
            }

            OnImportConfig?.Invoke(changesControl.GetChanges());
        }

        // New request begins, previous should be canceled, if any
        private void WebRequestStart()
        {
            if (_webServicesInProgress.IsSet && _webServicesCancellationControl != null)
            {
                if (!_webServicesCancellationControl.IsCancellationRequested)
                {
                    _webServicesCancellationControl.Cancel();
                }

                // Blocks the caller, polling every 200 ms, until the running operation's
                // WebRequestStop clears the flag.
                while (_webServicesInProgress.IsSet)
                {
                    CommonOsObjects.Kernel.DelayTask(200).Wait();
                }
                _webServicesCancellationControl?.Dispose();
            }

            _webServicesInProgress.Set();
            _webServicesCancellationControl = new CancellationTokenSource();
        }

        // Request ends, a new one may begin
        private void WebRequestStop()
        {
            // The source is disposed and nulled before the flag is reset, so a waiting
            // WebRequestStart sees the final state.
            if (_webServicesCancellationControl != null)
            {
                _webServicesCancellationControl.Dispose();
                _webServicesCancellationControl = null;
            }

            _webServicesInProgress.Reset();
        }

        private void EnsureWebRequestRetryController(ref RetryController retryController, RetryStrategy retryStrategy, string procName)
        {
            // A controller is kept only while its strategy matches.
            if (retryController != null && retryController.Strategy.Matches(retryStrategy))
            {
                return;
            }

            retryController = new RetryController(retryStrategy);
            retryController.OnBeforeRetry += (args) =>
                {
                    Logger.Notice($"{procName} failed, retry in {args.FormatInterval()}");
                };
        }

        public bool RegenerateHid(out string? resultString)
        {
            bool succeeded = HardwareId.Regenerate(out resultString);
            if (succeeded)
            {
                // Only on success is the new HID saved under the provider ID and the stored tokens
                // cleared.
                CorpOsObjects.Storage.SaveBackupHidExt(RaConfig.Instance.ManagedSystemConfig.ProviderId, HardwareId.GetValue(), true);
                var tokensManager = _tokensManager;
                if (tokensManager != null)
                    tokensManager.Clear();
                else
                    File.Delete(MsTokensManager.FileName());
            }

            // Raised even when regeneration failed, off the caller's thread.
            Task.Run(() =>
                {
                    OnHidChanged?.Invoke();
                });

            return succeeded;
        }

        public void OnClientRegistered()
        {
            try
            {
                SendClientStart();

                // Backup credentials are tried only when neither token exists. That attempt has no
                // retries and, on success, goes on to the config download.
                if (string.IsNullOrEmpty(_tokensManager!.AccessTokenValue) && string.IsNullOrEmpty(_tokensManager.RefreshTokenValue))
                {
                    Tuple<string, string>? credentials = CorpOsObjects.Storage.GetBackupCredentials(RaConfig.Instance.ManagedSystemConfig.ProviderId);
                    if (credentials != null && !string.IsNullOrEmpty(credentials.Item1) && !string.IsNullOrEmpty(credentials.Item2))
                    {
                        _ = UpdateAccountAsync(credentials.Item1, credentials.Item2, null, false);
                        return;
                    }
                }

                _ = UpdateConfigAsync();
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.{nameof(OnClientRegistered)}", e);
            }
        }

        private bool _clientStartRequestSent = false;
        public void SendClientStart()
        {
            lock (_onClientStartLocker)
            {
                try
                {
                    _mainRest.SendClientStart(_tokensManager!.AccessTokenValidatedValue);
                    // Set only after a send that threw nothing; OnClientAuthLostAsync waits on
                    // this flag.
                    _clientStartRequestSent = true;
                }
                catch (MsRestException e)
                {
                    Logger.Error($"MsRest.{nameof(SendClientStart)}: {e.Message}");
                }
                catch (Exception e)
                {
                    Logger.Error($"{ClsName}.{nameof(SendClientStart)}", e);
                }
            }
        }

        public async Task OnClientAuthLostAsync()
        {
            // The wait ends without a report when the running web request is cancelled.
            CancellationToken cancelToken = _webServicesCancellationControl?.Token ?? CancellationToken.None;
            bool needAuthLostNotification = false;
            // The auth-lost report always follows a successful client start. There is no timeout,
            // and the thread is blocked by a synchronous Wait every 200 ms.
            while (!needAuthLostNotification)
            {
                lock (_onClientStartLocker)
                {
                    needAuthLostNotification = _clientStartRequestSent;
                }

                if (!needAuthLostNotification)
                {
                    if (cancelToken.IsCancellationRequested)
                    {
                        return;
                    }
                    CommonOsObjects.Kernel.DelayTask(200).Wait();
                }
            }

            try
            {
                await _mainRest.SendClientAuthLostAsync(_tokensManager!.RefreshTokenValue);
            }
            catch (MsRestException e)
            {
                Logger.Error($"MsRest.SendClientAuthLost: {e.Message}");
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.SendClientAuthLost", e);
            }
        }

        /// <summary>
        /// Any non-empty access token counts; it is not validated here.
        /// </summary>
        public bool IsAuthorized => !string.IsNullOrEmpty(_tokensManager?.AccessTokenValue);
        #endregion

        #region ISioMbsEventsHandler implementation
        /// <summary>
        /// Public fields; null means nobody is notified.
        /// </summary>
        public MsHardwareId.OnHidChanged? OnHidChanged = null;
        public RaConfig.ConfigChangedDelegate? OnImportConfig = null;
        #endregion
    }
}
