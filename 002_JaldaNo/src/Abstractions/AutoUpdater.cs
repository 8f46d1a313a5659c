/*
 * Checks for updates on a timer and launches an applicable update while no connection is in
 * progress. The timer first fires 10 minutes after Start, or 30 seconds in debug mode, and then
 * every 24 hours. A found update is launched in one of two ways. On Windows with a running app
 * process, the app starts the update. Otherwise the service runs the setup from the manifest's
 * download URL. Start, Stop and EnsureScheduled all work on the one timer field of the lazily
 * created singleton.
 */
using e;
using E;
using C;
using F;
using f;
using Connection;
using GalroLio.Common;
using System;
using System.Threading;

namespace Abstractions
{
    public class AutoUpdater
    {
        private const string LogPrefix = "AutoUpdate";

        private static AutoUpdater instance;

        private Timer timer;

        public static AutoUpdater Instance
        {
            get
            {
                // The instance is created on first access and reused afterwards.
                return instance ?? (instance = new AutoUpdater());
            }
        }

        private AutoUpdater()
        {
        }

        public void Start()
        {
            if (!IsEnabled)
            {
                return;
            }
            int dueTime = 600000;
            if (RaConfig.Instance.AppFeaturesConfig.UpdateConfig.IsDebug)
            {
                dueTime = 30000;
            }
            // Start replaces the field without disposing an existing timer, so callers use
            // EnsureScheduled to avoid creating a second one.
            timer = new Timer(Check, null, dueTime, 86400000);
        }

        public void Stop()
        {
            DisposeTimer();
        }

        /// <summary>
        /// Brings the timer in line with IsEnabled: it creates one only when enabled and none
        /// exists, and disposes it when disabled. An existing timer keeps its original schedule.
        /// </summary>
        public void EnsureScheduled()
        {
            if (IsEnabled)
            {
                if (timer == null)
                {
                    Start();
                }
            }
            else
            {
                DisposeTimer();
            }
        }

        private void DisposeTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                // Nulling the field lets EnsureScheduled see that no timer exists and start a new
                // one later.
                timer = null;
            }
        }

        private bool IsEnabled
        {
            get
            {
                // Enabled only when the update config's automatic mode is on, the build is not
                // quick support, and the code is not running at design time.
                return RaConfig.Instance.AppFeaturesConfig.UpdateConfig.ModeAuto && !GalroLioConfig.IsQuickSupport && !RaConfigStatic.IsDesignTime();
            }
        }

        /// <summary>
        /// Runs on a thread-pool timer thread, so all exceptions are caught and logged here rather
        /// than escaping the callback.
        /// </summary>
        private void Check(object state)
        {
            try
            {
                UninstallRunner.UpdateCheckResult result = UninstallRunner.CheckForUpdate(null);
                if (result.IsUpdateAvailable && result.IsApplicable())
                {
                    // The update is skipped while an unattended user name is set or the viewer or
                    // host state is active. The next attempt comes on the following daily tick.
                    if (!string.IsNullOrEmpty(UnattendedAccessManager.Instance.GetActiveUserName()) || ActivityMonitor.Instance.IsActive(AppState.GetViewerState()) || ActivityMonitor.Instance.IsActive(AppState.GetHostState()))
                    {
                        Log.Info("AutoUpdate.Check: update skipped, connection is in progress");
                        return;
                    }
                    bool startFromApp = false;
                    int processId = AppProcessManager.Instance.GetProcessId(0);
                    // Process id 0 means no app is running, which selects the service path even on
                    // Windows.
                    if (processId != 0)
                    {
                        startFromApp = OperatingSystem.IsWindows();
                    }
                    if (startFromApp)
                    {
                        Log.Info("AutoUpdate.Check: update required, starting from app");
                        AppUpdater.StartUpdate(processId);
                    }
                    else
                    {
                        Log.Info("AutoUpdate.Check: update required, starting from service");
                        SetupRequest request = new SetupRequest
                        {
                            LinkToSetup = result.Manifest.downloadUrl
                        };
                        // CloseClient is passed as the progress callback of the uninstall runner.
                        new UninstallRunner().Run(new UninstallRunner.UpdateProgressCallback(UnattendedAccessManager.Instance.CloseClient), request);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Trace("AutoUpdate.Check", e);
            }
        }
    }
}
