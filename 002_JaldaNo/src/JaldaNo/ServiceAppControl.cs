/*
 * Runs the service lifecycle. OnStart does quick synchronous setup, then hands the rest to a pool
 * task. That task configures sync objects, creates the started event, loads config and launches
 * InitMain, firewall setup and power/session wiring side by side. InitMain starts the subsystems
 * and then sets the started event. Power events and Windows shutdown requests move the shared
 * OsShutdownInProgress flag, with a 30-second fallback timer. OnStop and OnRestartOrShutdown both
 * lead into OnServiceStop, which tears down once on two threads.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GalroLio.Common;
using GalroLio.Common.ManagedSystem;
using GalroLio.Common.WebRtc;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.Network;
using GalroLio.Log;
using JaldaNo.Server;
using GalroLio.WinApi;

namespace JaldaNo
{
    public class ServiceAppControl
    {
		const string ClsName = "ServiceAppControl";
        /// <summary>
        /// Named OS event that OnStart creates and InitMain sets once the subsystems have started;
        /// OnServiceStop resets and closes it.
        /// </summary>
        readonly ISyncEvent _serviceStartedEvent = CommonOsObjects.Sync.NewSyncEvent();
        readonly IServiceAppControlHelper _appControlHelper = ServiceOsObjects.NewAppControlHelper();
        
        /// <summary>
        /// One-shot fallback timer armed while a Windows shutdown is pending and null otherwise;
        /// only StartWindowsShutdownControl and StopWindowsShutdownControl replace or clear it.
        /// </summary>
        System.Threading.Timer _windowsShutdownControlTimer;
        /// <summary>
        /// Set by the first OnServiceStop, so an OnStop followed by a restart or shutdown
        /// notification (or the reverse) runs the teardown only once.
        /// </summary>
        bool _stopRequested;
        
        /// <summary>
        /// Returns after the synchronous setup below; everything else runs on a pool task, so
        /// subsystems may not be running yet when this returns.
        /// </summary>
        public void OnStart(string[] args)
        {
            // Service context and startup time are recorded before log and folder initialization,
            // ahead of any other startup step.
            RaServiceClient.ServiceContext = true;
            RaServiceClient.ServiceStartupTime = DateTime.Now;
            RaLoggerConfig.InitAppLog();
            RaFolders.Init();  
            
            Task.Run(() =>
            {
                try
                {
                    // Sync is configured with the sync folder before the started event, which came
                    // from this same sync factory, is created below.
                    CommonOsObjects.Sync.Config(RaFolders.SyncPath());
                    
                    CommonOsObjects.App.MarkDotNetProcessStart(RaFolders.RunPath());

                    try
                    {
                        // A failure here is only logged, and startup goes on without the event.
                        _serviceStartedEvent.Create(RaConfigStatic.ServiceStartedEventName);
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"{RaConfigStatic.ServiceUriName}.OnStart", e);
                    }
                    
                    TlsHelper.EnableAllTls();

                    // The changed handler is attached only after these initial Idle and
                    // SaveOnFirstStart calls.
                    RaConfig.Instance.Idle();
                    RaConfig.Instance.SaveOnFirstStart();

                    RaConfig.Changed += OnConfigChanged;

                    // Banner text: managed takes precedence over QuickSupport, and neither flag
                    // means standalone.
                    bool mbs2Context = GalroLioConfig.IsManaged;
                    bool qsContext = GalroLioConfig.IsQuickSupport;
                    
                    Logger.Notice("**********************************************************************************************************");
                    Logger.Notice($"{RaConfigStatic.ServiceUriName} started as {(mbs2Context ? "mbs2" : (qsContext ? "quicksupport" : "standalone"))}. {RaConfigStatic.BuildText()}");

                    MsUtils.OnManagedSystemAwareProcessStart();

                    // These tasks are not awaited, so start-detail logging, InitMain, firewall
                    // setup and event wiring run in no fixed order.
                    Task.Run(() => { _appControlHelper.LogServiceStartDetails(); });
                    Task.Run(InitMain);
                    Task.Run(() => { _appControlHelper.ConfigFirewall(); });

                    Task.Run(() =>
                    {
                        _appControlHelper.OnEnterSleepModeRequest += OnEnterSleepModeRequest;
                        _appControlHelper.OnEnterSleepMode += (s, e) => { OnEnterSleepMode(); };
                        _appControlHelper.OnPowerResume += (s, e) => { OnPowerResume(); };
                        // Log-out is subscribed with an empty handler.
                        _appControlHelper.OnLogOut += (s, e) =>
                        {
                        };
                        
                        // Restart and shutdown share one path and differ only in the flag that
                        // gets logged.
                        _appControlHelper.OnRestart += (s, e) => { OnRestartOrShutdown(true); };
                        _appControlHelper.OnShutdown += (s, e) => { OnRestartOrShutdown(false); };
                        // Called only after every handler above has been attached.
                        _appControlHelper.EnsureEventHandlers();
                    });
                }
                catch (Exception e)
                {
                    Logger.Error($"{RaConfigStatic.ServiceUriName}.TerminateUnattendedAccess", e);
                }
            });
		}
        
        /// <summary>
        /// Unattended access, managed system and auto-update start only outside QuickSupport; the
        /// net server and RaServer start in both modes. An exception skips the rest of the first
        /// block, but the started event is still set and ServiceStarted is still generated.
        /// </summary>
        void InitMain()
        {
			var ctx = "ServiceAppControl.OnStart.InitMain";

			try
			{
				if (!GalroLioConfig.IsQuickSupport)
				{
					UnattendedAccess.Instance.OnStart();
					RaManagedSystem.Instance.OnImportConfig += OnConfigChanged;
					RaManagedSystem.Instance.OnHidChanged += OnHidChanged;
					RaManagedSystem.Instance.OnStart();
					AutoUpdate.Instance.OnStart();	
				}
				
                RaWebRtcControl.Instance.LogFileName = RaConfig.Instance.LoggerConfig.DirectWebRtcConnectionsFullLogFileName(false);

                RaServiceAsNetServer.Instance.OnStart();
                // The shutdown-request handler is attached after the net server's OnStart has
                // returned.
                RaServiceAsNetServer.Instance.OnWindowsShutdownRequest += (s, e) => { OnWindowsShutdownRequest(); };
                RaServer.Instance.OnStart();
                
                // UnattendedAccess is started only outside QuickSupport, so it becomes RaServer's
                // event handler only then.
                if (!GalroLioConfig.IsQuickSupport)
                    RaServer.Instance.UaEventsHandler = UnattendedAccess.Instance;
			}
			catch (Exception e)
			{
				Logger.Error(ctx, e);
			}
			
			try
			{
				// Runs even after a logged startup failure above, so the event reports the service
				// as started regardless.
				_serviceStartedEvent.Set();
			}
			catch (Exception e)
			{
				Logger.Error(ctx, e);
			}
			
			ExternalRequests.Generate(ExternalRequestType.ServiceStarted);
		}

		/// <summary>
		/// Handled on a pool task so the raiser is not blocked; a fault is logged by the
		/// continuation using the AggregateException's first inner exception.
		/// </summary>
		void OnConfigChanged(RaConfigChanges changes)
		{
			Task.Run(() =>
			{
				if (!GalroLioConfig.IsQuickSupport)
				{
					UnattendedAccess.Instance.OnConfigChanged(changes);
					RaManagedSystem.Instance.OnConfigChanged(changes);
					AutoUpdate.Instance.OnConfigChanged();	
				}
				
				RaWebRtcControl.Instance.SetLoggingLevel();
				RaServer.Instance.OnConfigChanged(changes);
				
			}).ContinueWith(t => { if (t.Exception != null) Logger.Error("ServiceAppControl.OnConfigChanged", t.Exception.InnerException); });
		}

		void OnHidChanged()
		{
			UnattendedAccess.Instance.OnHidChanged();
			RaServer.Instance.OnHidChanged();
		}

        /// <summary>
        /// Lets the helper ask whether sleep may go ahead; unattended access gives the answer.
        /// </summary>
        void OnEnterSleepModeRequest(out bool sleepModeEnabled)
        {
            sleepModeEnabled = UnattendedAccess.Instance.EnterSleepModeEnabled();
        }

        void OnEnterSleepMode()
        {
            Logger.Notice($"{ClsName}.OnEnterSleepMode, shutdownInProgress={ServiceState.Instance.OsShutdownInProgress}");

            UnattendedAccess.Instance.OnEnterSleepMode();
			RaServer.Instance.OnEnterSleepMode();
            
            // Entering sleep during a pending shutdown cancels the fallback timer, so it cannot
            // fire a resume after sleep.
            if (ServiceState.Instance.OsShutdownInProgress)
                StopWindowsShutdownControl();
        }

        /// <summary>
        /// Also called by the fallback timer: it clears the shutdown flag and cancels the timer
        /// before resuming subsystems.
        /// </summary>
        void OnPowerResume()
        {
            Logger.Notice("ServiceAppControl.OnPowerResume");
            
            ServiceState.Instance.OsShutdownInProgress = false;
            StopWindowsShutdownControl();
            
            UnattendedAccess.Instance.OnPowerResume();
            RaManagedSystem.Instance.OnPowerResume();
        }

        public void OnStop()
        {
            Logger.Notice("ServiceAppControl.OnStop");
            OnServiceStop(false);
        }

		/// <summary>
		/// The flag is set synchronously. Terminating unattended access and arming the timer run on
		/// a task. Example: a request at t=0, with neither sleep nor shutdown by t=30s, makes the
		/// timer call OnPowerResume.
		/// </summary>
		void OnWindowsShutdownRequest()
		{
			ServiceState.Instance.OsShutdownInProgress = true;
            Task.Run(() =>
            {
                try
                {
                    UnattendedAccess.Instance.Terminate(false);
                    StartWindowsShutdownControl();
                }
                catch (Exception e)
                {
                    Logger.Error("ServiceAppControl.OnWindowsShutdownRequest", e);
                }
            });
		}

        void StartWindowsShutdownControl()
        {
            Logger.Notice("ServiceAppControl.StartWindowsShutdownControl");
            
            // Any earlier timer is disposed first, so a repeated request restarts the 30-second
            // wait instead of stacking timers.
            StopWindowsShutdownControl();
            
            _windowsShutdownControlTimer = new System.Threading.Timer(state =>
            {
                Logger.Notice($"ServiceAppControl.WindowsShutdownControl: shutdown did not occurred, power resume");
                OnPowerResume();
            }, null, TimeSpan.FromSeconds(30), Timeout.InfiniteTimeSpan);
        }

        void StopWindowsShutdownControl()
        {
            // No-op when no timer is armed. If Dispose throws, the error is logged and the field
            // keeps its old value.
            if (_windowsShutdownControlTimer == null)
                return;

            try
            {
                _windowsShutdownControlTimer.Dispose();
                _windowsShutdownControlTimer = null;
                Logger.Notice("ServiceAppControl.StopWindowsShutdownControl: completed");
            }
            catch (Exception e)
            {
                Logger.Error("ServiceAppControl.StopWindowsShutdownControl", e);
            }
        }

        /// <summary>
        /// isRestart is only logged, and null prints "no data". Shutdown is now confirmed, so the
        /// fallback timer is cancelled, and RaServer.OnShutdown runs before the common stop path.
        /// </summary>
        public void OnRestartOrShutdown(bool? isRestart = null)
		{
			ServiceState.Instance.OsShutdownInProgress = true;
            StopWindowsShutdownControl();

            Logger.Notice($"{ClsName}.OnRestartOrShutdown, isRestart={(isRestart ?? (bool?)null)?.ToString() ?? "no data"}");
            
            RaServer.Instance.OnShutdown();
            
            OnServiceStop(true);
        }

        /// <summary>
        /// RaServer stops on its own thread while a second thread stops the other subsystems. The
        /// second thread then polls every 1 ms until the server thread ends, terminates WebRTC, the
        /// net server and the helper, and closes the event. Returns without waiting for either
        /// thread.
        /// </summary>
        void OnServiceStop(bool shutdownContext)
        {
            if (_stopRequested)
                return;
            
            _stopRequested = true;
            
            Logger.Notice($"{ClsName}.OnServiceStop(shutdownContext={shutdownContext})");
            
            var threadStopServer = new System.Threading.Thread(RaServer.Instance.OnStop);
            threadStopServer.Start();
            
            var t = new System.Threading.Thread(() =>
            {
                try
                {
                    // These subsystems were only started outside QuickSupport, so only then are
                    // they stopped.
                    if (!GalroLioConfig.IsQuickSupport)
                    {
                        UnattendedAccess.Instance.OnStop(shutdownContext);
                        RaManagedSystem.Instance.OnStop();
                        AutoUpdate.Instance.OnStop();
                        ConnectionsState.Instance.OnServiceStop();
                    }

                    while (threadStopServer.IsAlive)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                    
                    RaWebRtcControl.Instance.Terminate();
                    RaServiceAsNetServer.Instance.OnStop();
                    _appControlHelper.Terminate();
                    
                    _serviceStartedEvent.Reset();
                    _serviceStartedEvent.Close();

                    Logger.Notice($"{RaConfigStatic.ServiceUriName} {(shutdownContext ? "shutdown" : "stopped")}");
                    
                    // Released after the final notice: OS objects, then the log, then config.
                    CommonOsObjects.Dispose();
                    AppLog.Instance.Stop();
                    RaConfig.Dispose();
                }
                catch (Exception e)
                {
                    Logger.Error("ServiceAppControl.OnServiceStop.T2", e);
                }
            });
            
            t.Start();
        }
	}
}
