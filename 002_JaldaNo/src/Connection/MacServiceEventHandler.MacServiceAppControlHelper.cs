using System;
using Abstractions;

namespace Connection
{
  /// <summary>
  /// Relays macOS session and power notifications through the generic ITransferEvents names:
  /// Started is suspend, Stopped is wake, Paused is lock, Resumed is unlock, Failed is logoff.
  /// </summary>
  public class MacAppControlHelper : ITransferEvents
  {
    private const string Source = "MacServiceAppControlHelper";

    private bool eventsRead;

    private event CancelRequestHandler getSleepInterruptionAllowed;
    private event EventHandler OnPowerSuspend;
    private event EventHandler OnWake;
    private event EventHandler onSessionLock;
    private event EventHandler onSessionUnlock;
    private event EventHandler onSessionLogoff;
    private a.SessionMonitor service;
    private a.SessionMonitor.SessionCallback serviceInterruptionStateHandler;
    private a.PowerMonitor powerMonitor;

    public void AddCancelRequested(CancelRequestHandler handler) => getSleepInterruptionAllowed += handler;

    public void RemoveCancelRequested(CancelRequestHandler handler) => getSleepInterruptionAllowed -= handler;

    public void AddStarted(EventHandler handler) => OnPowerSuspend += handler;

    public void RemoveStarted(EventHandler handler) => OnPowerSuspend -= handler;

    public void AddStopped(EventHandler handler) => OnWake += handler;

    public void RemoveStopped(EventHandler handler) => OnWake -= handler;

    public void AddPaused(EventHandler handler) => onSessionLock += handler;

    public void RemovePaused(EventHandler handler) => onSessionLock -= handler;

    public void AddResumed(EventHandler handler) => onSessionUnlock += handler;

    public void RemoveResumed(EventHandler handler) => onSessionUnlock -= handler;

    public void AddFailed(EventHandler handler) => onSessionLogoff += handler;

    public void RemoveFailed(EventHandler handler) => onSessionLogoff -= handler;

    public void Start()
    {
    }

    /// <summary>
    /// Registers the session and power monitors; eventsRead makes repeat calls no-ops, even when
    /// the first registration threw.
    /// </summary>
    public void Stop()
    {
      if(eventsRead)
        return;
      eventsRead = true;

      try
      {
        service = new a.SessionMonitor();
        // The delegate is held in a field so it stays alive while the native monitor can still
        // call it.
        serviceInterruptionStateHandler = new a.SessionMonitor.SessionCallback(DarwinServiceHost_OnStateChanged);
        service.Register(serviceInterruptionStateHandler);

        powerMonitor = new a.PowerMonitor();
        var powerEventHandlerObj = new a.PowerMonitor.PowerCallback(GotPowerEvent);
        powerMonitor.Register(powerEventHandlerObj);
      }
      catch(Exception ex)
      {
        Log.Trace($"{Source}.EnsureEventHandlers", ex);
      }
    }

    /// <summary>
    /// Only Completed transitions raise events; other states of the same type are ignored.
    /// </summary>
    private void DarwinServiceHost_OnStateChanged(a.SessionMonitor.Type type, a.SessionMonitor.Status newState)
    {
      switch (type)
      {
        case a.SessionMonitor.Type.SessionLock:
          if (newState == a.SessionMonitor.Status.Completed)
            onSessionLock?.Invoke(this, EventArgs.Empty);
          break;
        case a.SessionMonitor.Type.SessionUnlock:
          if (newState == a.SessionMonitor.Status.Completed)
            onSessionUnlock?.Invoke(this, EventArgs.Empty);
          break;
        case a.SessionMonitor.Type.SessionLogoff:
          if (newState == a.SessionMonitor.Status.Completed)
            onSessionLogoff?.Invoke(this, EventArgs.Empty);
          break;
      }
    }

    /// <summary>
    /// Uninstalls the launch daemon for the service library, then removes its registry entry.
    /// </summary>
    public void Pause()
    {
      var fileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), GalroLio.Common.RaConfigStatic.ServiceDllName);
      a.ServiceInstaller.Run(a.ServiceInstaller.Operation.Uninstall, a.ServiceInstaller.Domain.System, a.ServiceInstaller.Kind.LaunchDaemon, fileName);
      a.ServiceRegistry.Remove(fileName);
    }

    /// <summary>
    /// Unregisters both monitors; either may be null if Stop never ran or failed.
    /// </summary>
    public void Continue()
    {
      try
      {
        service?.Unregister();
        powerMonitor?.Unregister();
      }
      catch(Exception ex)
      {
        Log.Trace($"{Source}.Terminate", ex);
      }
    }

    private void GotPowerEvent(B.Bp.IOKitCommonMessage message)
    {
      Log.Info($"{Source}.{nameof(GotPowerEvent)} {message}");

      // Sleep is allowed unless a handler reports otherwise; with several handlers only the last
      // one's answer counts.
      if(message == B.Bp.IOKitCommonMessage.CanSystemSleep)
      {
        var applied = true;
        if(getSleepInterruptionAllowed != null)
          getSleepInterruptionAllowed(out applied);
        powerMonitor.SleepAllowed = applied;
      }
      else if(message == B.Bp.IOKitCommonMessage.SystemWillSleep)
      {
        OnPowerSuspend?.Invoke(this, EventArgs.Empty);
      } 
      else if(message == B.Bp.IOKitCommonMessage.SystemHasPoweredOn)
      {
        OnWake?.Invoke(this, EventArgs.Empty);
      }
    }
  }
}
