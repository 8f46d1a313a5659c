using System;
using System.Management;
using System.Security.Principal;
using Abstractions;
using Microsoft.Win32;

namespace Connection
{
  [System.Runtime.Versioning.SupportedOSPlatform("windows")]
  public class WinAppControlHelper : ITransferEvents
  {
    private const string Source = "WinServiceAppControlHelper";

    private bool eventsRead;

    private event CancelRequestHandler OnCancelRequested;
    private event System.EventHandler OnPowerSuspend;
    private event System.EventHandler OnWake;
    private event System.EventHandler OnSessionLocked;
    private event System.EventHandler OnSessionUnlocked;
    private event System.EventHandler OnSessionLoggedOff;

    public void AddCancelRequested(CancelRequestHandler handler) => OnCancelRequested += handler;

    public void RemoveCancelRequested(CancelRequestHandler handler) => OnCancelRequested -= handler;

    public void AddStarted(System.EventHandler handler) => OnPowerSuspend += handler;

    public void RemoveStarted(System.EventHandler handler) => OnPowerSuspend -= handler;

    public void AddStopped(System.EventHandler handler) => OnWake += handler;

    public void RemoveStopped(System.EventHandler handler) => OnWake -= handler;

    public void AddPaused(System.EventHandler handler) => OnSessionLocked += handler;

    public void RemovePaused(System.EventHandler handler) => OnSessionLocked -= handler;

    public void AddResumed(System.EventHandler handler) => OnSessionUnlocked += handler;

    public void RemoveResumed(System.EventHandler handler) => OnSessionUnlocked -= handler;

    public void AddFailed(System.EventHandler handler) => OnSessionLoggedOff += handler;

    public void RemoveFailed(System.EventHandler handler) => OnSessionLoggedOff -= handler;

    /// <summary>
    /// Logs the process identity and the account the service is configured to start as.
    /// </summary>
    public void Start()
    {
      string userName = string.Empty;
      try
      {
        var searcher = new ManagementObjectSearcher("select name, startname from Win32_Service where name = '" + GalroLio.Common.RaConfigStatic.ServiceName + "'" );
        foreach(var o in searcher.Get())
        {
          var queryObj = (ManagementObject) o;
          // Names are joined with a trailing space, trimmed when logged; a failed query logs the
          // exception message instead.
          userName = userName + queryObj["startname"] + " ";
        }
      }
      catch(Exception ex)
      {
        userName = "undefined (" + ex.Message + ")";
      }

      Log.Info($"{GalroLio.Common.RaConfigStatic.ServiceUriName} logged on as {WindowsIdentity.GetCurrent().Name} ({userName.Trim()})");
    }

    /// <summary>
    /// Sets the flag and subscribes OnPowerModeChanged once.
    /// </summary>
    public void Stop()
    {
      if(eventsRead)
        return;
      eventsRead = true;
      SystemEvents.PowerModeChanged += OnPowerModeChanged;
    }

    private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
      Log.Info($"{GalroLio.Common.RaConfigStatic.ServiceUriName}.{nameof(OnPowerModeChanged)}: {e.Mode}");
      // Resume maps to the Stopped event and Suspend to Started; other power modes are only
      // logged.
      if(e.Mode == PowerModes.Resume)
      {
        if(OnWake != null)
        {
          OnWake(this, EventArgs.Empty);
        }
      }
      else if(e.Mode == PowerModes.Suspend)
      {
        if(OnPowerSuspend != null)
        {
          OnPowerSuspend(this, EventArgs.Empty);
        }
      }
    }

    public void Continue()
    {
      SystemEvents.PowerModeChanged -= OnPowerModeChanged;
    }
  }
}
