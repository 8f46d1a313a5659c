/*
 * Windows service host that takes its name from RaConfigStatic and passes each start, stop and
 * shutdown notification to the ServiceAppControl it was given.
 */
using System.Runtime.Versioning;
using GalroLio.Common;
using System.ServiceProcess;

namespace JaldaNo;

[SupportedOSPlatform("windows")]
public partial class MainService : ServiceBase
{
    private readonly ServiceAppControl _appControl;

    public MainService(ServiceAppControl appControl)
    {
        InitializeComponent();

        ServiceName = RaConfigStatic.ServiceName;

        _appControl = appControl;
    }

    protected override void OnStart(string[] args)
    {
        _appControl.OnStart(args);
    }

    protected override void OnStop()
    {
        _appControl.OnStop();
    }

    protected override void OnShutdown()
    {
        // Shutdown reuses the restart-or-shutdown handler with a null argument.
        _appControl.OnRestartOrShutdown(null);
    }
}
