/*
 * Schedules a daily update check for the service while automatic update mode is on. OnStart
 * creates a timer whose first tick comes after a delay and then every 24 hours. OnConfigChanged
 * starts or disposes that timer as the mode changes, and OnStop disposes it. Each tick calls
 * Check, which asks AppInstaller whether an update is needed and then either hands the request to
 * the running app or installs from the service itself.
 */
using GalroLio.CommonHelpers;
using GalroLio.Common;

namespace JaldaNo;

public class AutoUpdate
{
    private const string ClsName = "AutoUpdate";

    /// <summary>
    /// Created lazily by Instance on first access and then shared; the constructor is private, so
    /// Instance is the way to obtain it.
    /// </summary>
    private static AutoUpdate _instance;

    private System.Threading.Timer _timerCheck;

    public static AutoUpdate Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AutoUpdate();
            }
            return _instance;
        }
    }

    AutoUpdate()
    {
    }


    public void OnStart()
    {
        if (!AutoUpdateMode)
            return;

        // for debug purposes it is possible to redefine the dueTime, by default after approximately 10 minutes
        var dueTime = 10 * 60 * 1000;
        if (RaConfig.Instance.AppFeaturesConfig.UpdateConfig.IsDebug)
        {
            dueTime = 30 * 1000;
        }

        // timer started once per day
        _timerCheck = new System.Threading.Timer(Check, null, dueTime, 24 * 60 * 60 * 1000);
    }

    public void OnStop()
    {
        TerminateTimer();
    }

    public void OnConfigChanged()
    {
        if (AutoUpdateMode)
        {
            // A timer is created only if none exists, so repeated config changes while the mode
            // stays on keep the current schedule.
            if (_timerCheck == null)
            {
                OnStart();
            }
        }
        else
        {
            TerminateTimer();
        }
    }

    private void TerminateTimer()
    {
        if (_timerCheck != null)
        {
            _timerCheck.Dispose();
            _timerCheck = null;
        }
    }

    private bool AutoUpdateMode
    {
        get
        {
            // Auto mode needs the config flag on, and neither quick-support nor design-time.
            return RaConfig.Instance.AppFeaturesConfig.UpdateConfig.ModeAuto && !GalroLioConfig.IsQuickSupport &&
                   !RaConfigStatic.IsDesignTime();
        }
    }

    private void Check(object state)
    {
        try
        {
            var updateDetails = AppInstaller.CheckForUpdate(null);
            if (updateDetails.UpdateRequired && updateDetails.UpdateEnabled())
            {
                // The update is left for a later tick while unattended connection info exists or
                // either connections event is set.
                if (!string.IsNullOrEmpty(UnattendedAccess.Instance.GetConnectionInfo()) ||
                    CommonOsObjects.Sync.IsSyncEventSet(ConnectionsState.InConnectionsExistEventName()) ||
                    CommonOsObjects.Sync.IsSyncEventSet(ConnectionsState.OutConnectionsExistEventName()))
                {
                    Logger.Notice("AutoUpdate.Check: update skipped, connection is in progress");
                    return;
                }

                var startFromApp = false;
                var appPid = CommonRaOsObjects.RaApp.FindAppProcess(0);
                // The app path is taken only on Windows with an app process found; otherwise the
                // service installs from the product's download URL and passes the server
                // disconnect callback to UpdateAsync.
                if (appPid != 0)
                {
                    startFromApp = System.OperatingSystem.IsWindows();
                }

                if (startFromApp)
                {
                    Logger.Notice("AutoUpdate.Check: update required, starting from app");

                    ExternalRequests.GenerateUpdateRequest(appPid);
                }
                else
                {
                    Logger.Notice("AutoUpdate.Check: update required, starting from service");

                    // start the update request from inside the service
                    var installParameters =
                        new InstallAppParametersExt()
                        {
                            LinkToSetup = updateDetails.ProductInformation.downloadUrl
                        };
                    new AppInstaller()
                        .UpdateAsync(UnattendedAccess.Instance.SendServerDisconnectCommand, installParameters);
                }
            }
        }
        catch (Exception exception)
        {
            Logger.Error("AutoUpdate.Check", exception);
        }
    }
}
