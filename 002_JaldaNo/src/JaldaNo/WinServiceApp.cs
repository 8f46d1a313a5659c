/*
 * Hosts the shared service control inside a single Windows service. Start blocks in
 * ServiceBase.Run until the service stops.
 */
using System.ServiceProcess;
using System.Runtime.Versioning;

namespace JaldaNo
{
  [SupportedOSPlatform("windows")]
  public class WinServiceApp : IServiceApp
  {
    private readonly ServiceAppControl _serviceAppControl = new ServiceAppControl();

    public void Start()
    {
      ServiceBase[] ServicesToRun;
      ServicesToRun = new ServiceBase[]
      {
        new MainService(_serviceAppControl)
      };

      ServiceBase.Run(ServicesToRun);
    }
  }
}
