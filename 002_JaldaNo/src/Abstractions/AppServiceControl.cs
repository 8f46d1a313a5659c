/*
 * Runs the service's start, power-event and stop sequence. OnStart does a short synchronous setup
 * and hands the rest to InitializeServices on a thread-pool task. That task loads configuration,
 * logs the start mode and launches four independent tasks, one of which is InitMain, which starts
 * the components and the local net server. The events helper's callbacks map to sleep, resume,
 * restart and shutdown handlers. A Windows-shutdown command coming from RaNetServerService arms a
 * 30-second timer, and if no shutdown follows, the timer falls back to OnPowerResume. The aig flag
 * on AppRuntimeState is shared state: it is set when a shutdown is requested and cleared on
 * resume.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Abstractions;


/// <summary>
/// Implements RaService high-level UI interface called from DDS (Service API).
/// </summary>
public class AppServiceControl
{
    private const string ClassName = "ServiceAppControl";
    /// <summary>
    /// Obtained once, when the instance is constructed. InitializeServices, InitMain and
    /// OnServiceStop all call it.
    /// </summary>
    private readonly global::C.Ck serviceApi = global::C.ActivityMonitor.B().A();
    /// <summary>
    /// Created by PlatformFactory. Its Start, Pause, Stop and Continue calls and the handlers added
    /// in SubscribeEvents drive the sleep, resume, restart and shutdown callbacks.
    /// </summary>
    private readonly ITransferEvents events = PlatformFactory.CreateAppControlHelper();
    /// <summary>
    /// One-shot timer. It is non-null only between StartWindowsShutdownControl and
    /// StopWindowsShutdownControl.
    /// </summary>
    private Timer shutdownTimer;
    /// <summary>
    /// Only OnServiceStop sets this, and nothing resets it, so after the first stop every later
    /// stop request on this instance returns at once.
    /// </summary>
    private bool isStopping;


    // Constructor.
    public AppServiceControl()
    {
    }


    /// <summary>
    /// Called in service thread. Must make quick initialization.
    /// </summary>
    /// <param name="args"></param>
    public void OnStart(string[] args)
    {
        global::F.FA.afm = true;
        global::F.FA.afN = DateTime.Now;

        GalroLio.Common.RaLoggerConfig.InitAppLog(true);
        global::e.SystemEnvironment.A(true);

        // The remaining setup runs on a thread-pool task, so OnStart returns right away.
        // InitializeServices catches its own exceptions, so none reach the task.
        Task.Run(this.InitializeServices);
    }


    /// <summary>
    /// Runs in non-service thread, so DDS can be accessed directly.
    /// </summary>
    private void InitializeServices()
    {
        try
        {
            #region Initialize general paramers
            global::C.ActivityMonitor.B().a(global::e.SystemEnvironment.F());
            global::C.ActivityMonitor.A().A(global::e.SystemEnvironment.f());
            #endregion


            #region Start service API [0] server thread
            // This inner try means a failure here is logged and the rest of the initialization
            // still runs.
            try
            {
                this.serviceApi.A(GalroLio.Common.RaConfigStatic.ServiceStartedEventName, false);
            }
            catch (Exception T)
            {
                Log.Trace(GalroLio.Common.RaConfigStatic.ServiceUriName + ".OnStart", T);
            }
            #endregion


            #region Start services
            global::C.CY.A();

            GalroLio.Common.RaConfig.Instance.Idle();
            GalroLio.Common.RaConfig.Instance.SaveOnFirstStart();
            // OnConfigChanged is attached here to RaConfig, and outside QuickSupport mode InitMain
            // also attaches it to ManagedSystemController.
            GalroLio.Common.RaConfig.Changed += this.OnConfigChanged;
            #endregion


            Log.Info("**********************************************************************************************************");
            // The mode text is "mbs2" when IsManaged is true, otherwise "quicksupport" when
            // IsQuickSupport is true, otherwise "standalone". If both flags are true, "mbs2" is
            // logged.
            Log.Info($"{GalroLio.Common.RaConfigStatic.ServiceUriName} started as {(GalroLio.Common.GalroLioConfig.IsManaged ? "mbs2" : (GalroLio.Common.GalroLioConfig.IsQuickSupport ? "quicksupport" : "standalone"))}. {GalroLio.Common.RaConfigStatic.BuildText("Build")}");

            #region Do before run tasks
            // Reset ports
            global::G.Ga.A();
            #endregion


            #region Run tasks
            // The four tasks are started without awaiting, so they can run and finish in any order
            // relative to each other.
            Task.Run(this.StartEvents);
            Task.Run(this.RunInitMain);
            Task.Run(this.PauseEvents);
            Task.Run(this.SubscribeEvents);
            #endregion
        }
        catch (Exception T)
        {
            Log.Trace(GalroLio.Common.RaConfigStatic.ServiceUriName + ".TerminateUnattendedAccess", T);
        }
    }  // InitializeServices


    /// <summary>
    /// Start (MMF interop, port reservation).
    /// </summary>
    private void InitMain()
    {
        const string Context = ClassName + ".OnStart.InitMain";

        try
        {
            // Outside QuickSupport mode this block starts unattended access, the managed system
            // controller and the auto-updater. In QuickSupport mode only the net server part below
            // runs.
            if (!GalroLio.Common.GalroLioConfig.IsQuickSupport)
            {
                global::Connection.UnattendedAccessManager.Instance().StartAsync();
                global::Connection.ManagedSystemController.Instance().ConfigChanged += this.OnConfigChanged;
                global::Connection.ManagedSystemController.Instance().HidChanged += this.OnHidChanged;
                // Both handlers are attached before Initialize is called.
                global::Connection.ManagedSystemController.Instance().Initialize();

                AutoUpdater.Instance().Start();
            }

            global::f.fh.A().aiw = GalroLio.Common.RaConfig.Instance.LoggerConfig.DirectWebRtcConnectionsFullLogFileName(false);

            RaNetServerService.GetInstance().StartService();
            // A Windows-shutdown command received by the net server reaches
            // HandleWindowsShutdownRequest through this handler.
            RaNetServerService.GetInstance().AddChanged(this.OnWindowsShutdownRequestEvent);
            global::Connection.iA.g().H();
            if (!GalroLio.Common.GalroLioConfig.IsQuickSupport)
            {
                global::Connection.iA.g().azX = global::Connection.UnattendedAccessManager.Instance();
            }
        }
        catch (Exception J)
        {
            Log.Trace(Context, J);
        }


        // This has its own try, so serviceApi.A still runs when the block above fails.
        try
        {
            serviceApi.A();
        }
        catch (Exception J)
        {
            Log.Trace(Context, J);
        }


        // This call is outside any try. An exception here leaves InitMain and ends up in the task
        // started by RunInitMain.
        global::e.AppUpdater.A(GalroLio.Common.ExternalRequestType.UCMonitoringAppStart);
    }  // InitMain


    private void OnConfigChanged(global::E.ConfigChangeEventArgs args)
    {
        // The work runs on a thread-pool task, so whoever raised the change event is not blocked
        // by the handlers.
        Task t = Task.Run(() =>
        {
            if (!GalroLio.Common.GalroLioConfig.IsQuickSupport)
            {
                global::Connection.UnattendedAccessManager.Instance().HandleStatus(args);
                global::Connection.ManagedSystemController.Instance().OnConfigChanged(args);

                AutoUpdater.Instance().EnsureScheduled();
            }

            global::f.fh.A().d();

            global::Connection.iA.g().A(args);
        });
        t.ContinueWith(s => {
            // The task's Exception is an AggregateException, and only its first inner exception is
            // logged.
            if(s.Exception != null) {
                Log.Trace("ServiceAppControl.OnConfigChanged", s.Exception.InnerException);
            }
        });
    }


    private void OnHidChanged()
    {
        global::Connection.UnattendedAccessManager.Instance().Restart();
        global::Connection.iA.g().w();
    }

    /// <summary>
    /// Added through AddCancelRequested. It reports through the out parameter whether unattended
    /// access can run.
    /// </summary>
    private void QueryCanRunUnattended(out bool canRun)
    {
        canRun = global::Connection.UnattendedAccessManager.Instance().CanRunUnattended();
    }

    private void OnEnterSleepMode()
    {
        Log.Info($"{ClassName}.OnEnterSleepMode, shutdownInProgress={(global::f.AppRuntimeState.A().aig)}");

        global::Connection.UnattendedAccessManager.Instance().DisconnectClient();
        global::Connection.iA.g().u();

        // When a shutdown is already in progress, the pending timer is stopped so that its timeout
        // does not run OnPowerResume while the machine sleeps.
        if (global::f.AppRuntimeState.A().aig == true)
        {
            this.StopWindowsShutdownControl();
        }
    }


    /// <summary>
    /// Two callers reach this method: the resume event and the shutdown timer's timeout. It clears
    /// the shutdown flag and stops the timer before it resumes unattended access.
    /// </summary>
    private void OnPowerResume()
    {
        Log.Info("ServiceAppControl.OnPowerResume");

        global::f.AppRuntimeState.A().aig = false;
        this.StopWindowsShutdownControl();

        global::Connection.UnattendedAccessManager.Instance().OnPowerResume();
        global::Connection.ManagedSystemController.Instance().NotifySocket();
    }


    /// <summary>
    /// Stop (MMF interop, port release).
    /// </summary>
    public void OnStop()
    {
        Log.Info("ServiceAppControl.OnStop");
        this.OnServiceStop(false);
    }


    private void HandleWindowsShutdownRequest()
    {
        // The flag is set on the calling thread before the task starts, so OnEnterSleepMode
        // already sees it even if the task has not run yet.
        global::f.AppRuntimeState.A().aig = true;
        Task.Run(this.OnWindowsShutdownRequest);
    }


    private void StartWindowsShutdownControl()
    {
        Log.Info("ServiceAppControl.StartWindowsShutdownControl");

        // Any earlier timer is disposed first, so arming the timer again never leaves an old timer
        // running.
        this.StopWindowsShutdownControl();
        // The timer fires once after 30000 ms (30 s). With an Infinite period it never repeats.
        this.shutdownTimer = new Timer(this.OnWindowsShutdownTimeout, null, 30000, System.Threading.Timeout.Infinite);
    }


    private void StopWindowsShutdownControl()
    {
        // Calling this when no timer is armed does nothing.
        if (this.shutdownTimer == null)
            return;

        try
        {
            this.shutdownTimer.Dispose();
            this.shutdownTimer = null;

            Log.Info("ServiceAppControl.StopWindowsShutdownControl: completed");
        }
        catch (Exception J)
        {
            Log.Trace("ServiceAppControl.StopWindowsShutdownControl", J);
        }
    }


    /// <summary>
    /// Called in non-service thread.
    /// </summary>
    public void OnRestartOrShutdown(bool? isRestart = null)
    {
        global::f.AppRuntimeState.A().aig = true;
        this.StopWindowsShutdownControl();
        // The cast to object gives both branches of the conditional a common type, so a null
        // isRestart is logged as "no data".
        Log.Info($"{ClassName}.OnRestartOrShutdown, isRestart={(isRestart.HasValue ? (object)isRestart.Value : "no data")}");

        global::Connection.iA.g().V();

        this.OnServiceStop(true);
    }


    /// <summary>
    /// Called from service thread or in non-service thread.
    /// </summary>
    private void OnServiceStop(bool isShutdown)
    {
        const string Context = ClassName + ".OnServiceStop.T2";

        // The guard makes stopping run once, whether it comes from OnStop or from
        // OnRestartOrShutdown.
        if(isStopping == true) {
            return;
        }
        isStopping = true;
        Log.Info($"{ClassName}.OnServiceStop(shutdownContext={isShutdown})");

        // To terminate cmd app.
        Thread t1 = new Thread(global::Connection.iA.g().h);
        t1.Start();

        // The teardown runs on its own thread, so OnServiceStop returns right after starting the
        // two threads.
        Thread t2 = new Thread(() =>
        {
            try
            {
                if ((GalroLio.Common.GalroLioConfig.IsQuickSupport) == false)
                {
                    global::Connection.UnattendedAccessManager.Instance().Shutdown(isShutdown);
                    global::Connection.ManagedSystemController.Instance().Stop();
                    AutoUpdater.Instance().Stop();

                    global::F.AppState.A().d();
                }
                // The thread polls every 1 ms until t1 has finished. Only then does it stop the
                // net server and the remaining components.
                while (t1.IsAlive == true)
                {
                    Thread.Sleep(1);
                }

                global::f.fh.A().c();

                RaNetServerService.GetInstance().StopService();

                this.events.Continue();

                this.serviceApi.a();
                this.serviceApi.b();

                Log.Info(GalroLio.Common.RaConfigStatic.ServiceUriName + " " + (isShutdown ? "shutdown" : "stopped"));

                // Stop services
                global::C.ActivityMonitor.G();
                global::A.LogManager.b().D();

                // Configuration is disposed last, after the final log lines and the logger call.
                GalroLio.Common.RaConfig.Dispose();
            }
            catch(Exception T)
            {
                Log.Trace(Context, T);
            }
        });
        t2.Start(); // OnServiceStop2

    }  // OnServiceStop


    private void StartEvents()
    {
        this.events.Start();
    }


    private void RunInitMain()
    {
        this.InitMain();
    }


    private void PauseEvents()
    {
        this.events.Pause();
    }


    private void SubscribeEvents()
    {
        this.events.AddCancelRequested(this.QueryCanRunUnattended);
        // The events helper's callbacks map as follows: Started goes to sleep, Stopped to power
        // resume, Resumed to restart, and Failed to shutdown. Paused gets an empty handler.
        this.events.AddStarted(this.OnEnterSleepModeEvent);
        this.events.AddStopped(this.OnPowerResumeEvent);
        this.events.AddPaused((sender, args) => { });
        this.events.AddResumed(this.OnRestartEvent);
        this.events.AddFailed(this.OnShutdownEvent);

        // Stop is called only after all the handlers have been added.
        this.events.Stop();
    }

    private void OnEnterSleepModeEvent(object sender, EventArgs args)
    {
        this.OnEnterSleepMode();
    }


    private void OnPowerResumeEvent(object sender, EventArgs args)
    {
        this.OnPowerResume();
    }



    private void OnRestartEvent(object sender, EventArgs args)
    {
        this.OnRestartOrShutdown(true);
    }


    private void OnShutdownEvent(object sender, EventArgs args)
    {
        this.OnRestartOrShutdown(false);
    }


    private void OnWindowsShutdownRequestEvent(object sender, EventArgs args)
    {
        this.HandleWindowsShutdownRequest();
    }


    private void OnWindowsShutdownRequest()
    {
        try
        {
            global::Connection.UnattendedAccessManager.Instance().Terminate(false);
            this.StartWindowsShutdownControl();
        }
        catch (Exception J)
        {
            Log.Trace("ServiceAppControl.OnWindowsShutdownRequest", J);
        }
    }


    /// <summary>
    /// This runs on a timer thread when 30 s pass after a shutdown request with no sleep, restart
    /// or shutdown event. The service is then treated as resumed.
    /// </summary>
    private void OnWindowsShutdownTimeout(object state)
    {
        #region Log
        Log.Info("ServiceAppControl.WindowsShutdownControl: shutdown did not occurred, power resume");
        #endregion

        this.OnPowerResume();
    }


}  // AppServiceControl
