/*
 * Runs the service on macOS. Start calls OnStart, registers one handler for SIGINT and SIGTERM,
 * starts watching /Applications for deletions, then blocks in the current run loop until the
 * handler stops it. The handler removes the daemons plist if an uninstall is in progress, stops
 * the loop and the watcher, and calls OnStop unless an OS shutdown is in progress. Deleting the
 * app bundle stops the watcher, flags the uninstall and starts it.
 */
using System.IO;
using System.Threading.Tasks;
using GalroLio.Common;
using GalroLio.MacOsApi;
using GalroLio.MacOsApi.CoreFoundation;
using GalroLio.MacOsApi.LibC;

namespace JaldaNo
{
  public class MacServiceApp : IServiceApp
  {
    private const string ClsName = nameof(MacServiceApp);
    private readonly ServiceAppControl _serviceAppControl = new ServiceAppControl();
    private FileSystemWatcher _installFolderWatcher;
    // Holds the signal handler so the native callback target stays reachable for the process lifetime.
    private Signal.Handler _signalHandler;

    public void Start()
    {
      // Captured before the handler is built so the handler stops the same loop that Start later
      // blocks in.
      var curLoopRef = CFRunLoop.CFRunLoopGetCurrent();
      _serviceAppControl.OnStart(new string[] { });

      Signal.Handler handler = (signalValueAsInt) =>
      {
        var signalValue = (Signal.Value)signalValueAsInt;
        Logger.Notice($"{ClsName} got signal {signalValue}");
        if (ServiceState.Instance.UninstallInProgress)
        {
          MacAppInstallerUtils.RemoveDaemonsPlist();
        }

        CFRunLoop.CFRunLoopStop(curLoopRef);
        StopUninstallControl();

        // The shutdown flag is read before and after the 100 ms wait, so a shutdown flagged during
        // the wait still skips OnStop.
        if (!ServiceState.Instance.OsShutdownInProgress)
        {
          Task.Delay(100).Wait();
        }

        if (!ServiceState.Instance.OsShutdownInProgress)
        {
          _serviceAppControl.OnStop();
        }
      };

      _signalHandler = handler;
      Signal.signal(Signal.Value.SIGINT, handler);
      Signal.signal(Signal.Value.SIGTERM, handler);
      StartUninstallControl();

      // Blocks until the signal handler calls CFRunLoopStop.
      CFRunLoop.CFRunLoopRun();
    }

    private void StartUninstallControl()
    {
      MacAppInstallerUtils.InitMacOsUninstall();
      _installFolderWatcher = new FileSystemWatcher { Path = "/Applications" };
      _installFolderWatcher.Deleted += new FileSystemEventHandler(OnAppDeleted);
      _installFolderWatcher.EnableRaisingEvents = true;
    }

    private void StopUninstallControl()
    {
      // Makes repeated calls harmless, since both the signal handler and OnAppDeleted call this.
      if (_installFolderWatcher == null)
      {
        return;
      }
      try
      {
        _installFolderWatcher.EnableRaisingEvents = false;
        _installFolderWatcher.Dispose();
      }
      catch
      {
      }
      _installFolderWatcher = null;
    }

    private void OnAppDeleted(object sender, FileSystemEventArgs e)
    {
      Logger.Notice($"{ClsName}.OnAppDeleted: " + e.FullPath);
      // Only the app's own path, compared ignoring case, starts an uninstall.
      if (e.FullPath.Equals(MacAppInstallerUtils.PathToApp, System.StringComparison.CurrentCultureIgnoreCase))
      {
        StopUninstallControl();
        Logger.Notice($"{ClsName}.OnAppDeleted: start uninstall process");
        ServiceState.Instance.UninstallInProgress = true;
        // The returned task is not awaited, so the event handler returns while the uninstall runs.
        new AppInstaller().UninstallAsync((AppInstaller.CloseAppDelegate)null);
      }
    }
  }
}
