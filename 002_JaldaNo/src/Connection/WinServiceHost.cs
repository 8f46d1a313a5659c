using System.ServiceProcess;
using Abstractions;

namespace Connection
{
  [System.Runtime.Versioning.SupportedOSPlatform("windows")]
  public class WinServiceHost : IRunnable
  {
    /// <summary>
    /// One control instance is handed to the service for its whole life.
    /// </summary>
    private readonly AppServiceControl serviceControl = new AppServiceControl();

    public void Execute()
    {
      // Blocks until the service stops; the Service Control Manager must start this process.
      ServiceBase.Run(new ServiceBase[] { new ServiceHost(serviceControl) });
    }
  }
}
