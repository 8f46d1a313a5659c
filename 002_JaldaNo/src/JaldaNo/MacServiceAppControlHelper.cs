/*
 * Turns macOS login-window and IOKit sleep/wake notifications into the service's common events.
 * EnsureEventHandlers subscribes once. Terminate unsubscribes. ConfigFirewall registers the
 * service library with the firewall.
 */
using System;
using GalroLio.MacOsApi;
using static GalroLio.MacOsApi.IOKit.IO;
using GalroLio.Common;

namespace JaldaNo
{
  public class MacServiceAppControlHelper : IServiceAppControlHelper
  {
    private const string ClsName = nameof(MacServiceAppControlHelper);

    public event OnEnterSleepModeRequestDelegate OnEnterSleepModeRequest;
    public event EventHandler OnEnterSleepMode;
    public event EventHandler OnPowerResume;
    public event EventHandler OnLogOut;
    public event EventHandler OnRestart;
    public event EventHandler OnShutdown;

    private bool _eventHandlersInitialized;
    private LoginWindowNotifications _loginWindowNotifications;
    private LoginWindowNotifications.OnNotificationDelegate _onLoginWindowNotification;
    private SleepWakeNotifications _swNotifications;

    public void LogServiceStartDetails()
    {
    }

    public void EnsureEventHandlers()
    {
      if (_eventHandlersInitialized)
      {
        return;
      }

      // The flag is set before subscribing, so a failed subscription is only logged and never
      // retried.
      _eventHandlersInitialized = true;

      try
      {
        _loginWindowNotifications = new LoginWindowNotifications();
        // The delegate is stored in a field, which keeps it referenced for as long as this helper
        // lives.
        _onLoginWindowNotification = (type, status) => OnLoginWindowNotification(type, status);
        _loginWindowNotifications.Subscribe(_onLoginWindowNotification);

        _swNotifications = new SleepWakeNotifications();
        SleepWakeNotifications.OnNotificationDelegate notificationDelegate = (msg) =>
        {
          Logger.Notice($"{ClsName}.GotPowerEvent {msg}");
          // forceSleep starts as true, so with no subscriber to OnEnterSleepModeRequest,
          // SleepModeEnabled is set to true. A subscriber can set it to false through the out
          // parameter. Power messages other than these three are only logged.
          if (msg == IOKitCommonMessage.kIOMessageCanSystemSleep)
          {
            var forceSleep = true;
            OnEnterSleepModeRequest?.Invoke(out forceSleep);
            _swNotifications.SleepModeEnabled = forceSleep; 
          }
          else if (msg == IOKitCommonMessage.kIOMessageSystemWillSleep)
          {
            OnEnterSleepMode?.Invoke(this, EventArgs.Empty);
          }
          else if (msg == IOKitCommonMessage.kIOMessageSystemHasPoweredOn)
          {
            OnPowerResume?.Invoke(this, EventArgs.Empty);
          }
        };

        _swNotifications.Subscribe(notificationDelegate);
      }
      catch (Exception ex)
      {
        Logger.Error($"{ClsName}.EnsureEventHandlers", ex);
      }
    }

    /// <summary>
    /// Raises an event only when the status is COMPLETED. Other statuses and other notification
    /// types are ignored.
    /// </summary>
    private void OnLoginWindowNotification(LoginWindowNotifications.Type type, LoginWindowNotifications.Status status)
    {
      switch (type)
      {
        case (LoginWindowNotifications.Type.LOGOUT_INITIATED) when status == LoginWindowNotifications.Status.COMPLETED:
          OnLogOut?.Invoke(this, EventArgs.Empty);
          break;
        case (LoginWindowNotifications.Type.RESTART_INITIATED) when status == LoginWindowNotifications.Status.COMPLETED:
          OnRestart?.Invoke(this, EventArgs.Empty);
          break;
        case (LoginWindowNotifications.Type.SHUTDOWN_INITIATED) when status == LoginWindowNotifications.Status.COMPLETED:
          OnShutdown?.Invoke(this, EventArgs.Empty);
          break;
      }
    }


    public void ConfigFirewall()
    {
      // The library sits beside the executing assembly.
      var assemblyPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), RaConfigStatic.ServiceDllName);
      // The mode is 0755: the owner can read, write and execute, and group and others can read and
      // execute. Unlike the Windows helper, no exception is caught here, so a failure reaches the
      // caller.
      System.IO.File.SetUnixFileMode(assemblyPath,
        System.IO.UnixFileMode.UserRead | System.IO.UnixFileMode.UserWrite | System.IO.UnixFileMode.UserExecute |
        System.IO.UnixFileMode.GroupRead | System.IO.UnixFileMode.GroupExecute |
        System.IO.UnixFileMode.OtherRead | System.IO.UnixFileMode.OtherExecute);
      Firewall.AddApplication(assemblyPath);
    }

    public void Terminate()
    {
      try
      {
        // The null-conditional calls do nothing for subscriptions that were never created. Errors
        // are logged and not rethrown.
        _loginWindowNotifications?.Unsubscribe();
        _swNotifications?.Unsubscribe();
      }
      catch (Exception e)
      {
        Logger.Error($"{ClsName}.Terminate", e);
      }
    }

  }
}
