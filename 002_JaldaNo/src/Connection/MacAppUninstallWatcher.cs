using GalroLio.Common;

using Abstractions;

using B;
using b;
using e;
using f;
using G;

namespace Connection;

/// <summary>
/// Service App signal handling
/// </summary>
public class MacAppUninstallWatcher : IRunnable
{
    private const string Name = "MacServiceApp";

    private readonly AppServiceControl serviceControl = new AppServiceControl();

    private FileSystemWatcher watcher;

    // Holds the signal handler so the native callback target stays reachable while the run loop blocks.
    private SignalNotifier.SignalCallback signalCallback;

    public void Execute()
    {
        var handle = EventRegistry.a();
        serviceControl.OnStart(Array.Empty<string>());
        // SIGINT and SIGTERM share one handler, which stops the watcher and then the service.
        SignalNotifier.SignalCallback onSignal = OnSignal;
        signalCallback = onSignal;
        SignalNotifier.A(SignalNotifier.Value.SIGINT, onSignal);
        SignalNotifier.A(SignalNotifier.Value.SIGTERM, onSignal);
        StartWatcher();
        EventRegistry.A();
        return;

        void OnSignal(int signal)
        {
            var signalString = (SignalNotifier.Value)signal;

            Log.Info($"{Name} got signal {signalString}");

            if (AppRuntimeState.A().aiG)
            {
                AppInstaller.C();
            }

            EventRegistry.A(handle);

            StopWatcher();

            // Waits 100 ms once, then rechecks before stopping, so the stop is skipped if the flag
            // was set meanwhile.
            if (!AppRuntimeState.A().aig)
            {
                Task.Delay(100).Wait();
            }

            if (!AppRuntimeState.A().aig)
            {
                serviceControl.OnStop();
            }
        }
    }

    private void StartWatcher()
    {
        AppInstaller.b();

        watcher = new FileSystemWatcher
        {
            Path = "/Applications"
        };
        watcher.Deleted += OnAppDeleted;
        watcher.EnableRaisingEvents = true;
    }

    private void StopWatcher()
    {
        if (watcher == null)
        {
            return;
        }
        try
        {
            watcher.EnableRaisingEvents = false;
            watcher.Dispose();
        }
        catch
        {
        }

        watcher = null;
    }

    private void OnAppDeleted(object sender, FileSystemEventArgs e)
    {
        Log.Info($"{Name}.OnAppDeleted: " + e.FullPath);
        // Only deletion of the app's own bundle (case-insensitive path) triggers uninstall; the
        // watcher is stopped first so it fires once.
        if (!e.FullPath.Equals(AppInstaller.a(), StringComparison.CurrentCultureIgnoreCase)) return;

        StopWatcher();

        Log.Info($"{Name}.OnAppDeleted: start uninstall process");
        new UninstallRunner().A(null);
    }
}
