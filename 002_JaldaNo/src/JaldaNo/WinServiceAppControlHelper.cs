/*
 * Windows counterpart of the macOS control helper. It logs the account the service runs under and
 * reports power suspend and resume through a hidden form. It also sets the firewall rule with
 * netsh. Terminate ends the form's message loop.
 */
using System;
using System.Linq;
using GalroLio.Common;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Runtime.Versioning;

namespace JaldaNo
{
  [SupportedOSPlatform("windows")]
  public class WinServiceAppControlHelper : IServiceAppControlHelper
  {
    private const string ClsName = nameof(WinServiceAppControlHelper);

    public event OnEnterSleepModeRequestDelegate OnEnterSleepModeRequest;
    public event EventHandler OnEnterSleepMode;
    public event EventHandler OnPowerResume;
    public event EventHandler OnLogOut;
    public event EventHandler OnRestart;
    public event EventHandler OnShutdown;
    private HiddenForm _hiddenForm;

    private bool _eventHandlersInitialized;

    public void LogServiceStartDetails()
    {
      var srvUserName = string.Empty;
      try
      {
        // The WMI query returns each matching service's start account. Several matches are joined
        // with spaces and trimmed when logged, and any error puts "undefined (message)" in their
        // place.
        var headquery = "select name, startname from Win32_Service where name = '" + RaConfigStatic.ServiceName + "'";
        var searcher = new ManagementObjectSearcher(headquery);
        foreach (var service in searcher.Get().Cast<ManagementObject>())
        {
          srvUserName += service["startname"]?.ToString() + " ";
        }
      }
      catch (Exception e)
      {
        srvUserName = "undefined (" + e.Message + ")";
      }

      Logger.Notice($"{RaConfigStatic.ServiceUriName} logged on as {WindowsIdentity.GetCurrent().Name} ({srvUserName.Trim()})");
    }

    public void EnsureEventHandlers()
    {
      if (_eventHandlersInitialized)
      {
        return;
      }

      // The flag is set first, so a second call returns at once even while the first is still
      // inside CreateHiddenForm.
      _eventHandlersInitialized = true;
      CreateHiddenForm();
    }

    private void CreateHiddenForm()
    {
      try
      {
        _hiddenForm = new HiddenForm(OnPowerModeChanged);
        // Application.Run blocks this thread in a message loop until Terminate calls
        // Application.Exit. EnsureEventHandlers does not return before then.
        Application.Run(_hiddenForm);
      }
      catch (Exception e)
      {
        Logger.Error($"{ClsName}.CreateHiddenForm", e);
      }
    }

    private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
      Logger.Notice($"{RaConfigStatic.ServiceUriName}.OnPowerModeChanged: {e.Mode}");

      // Only Resume and Suspend raise events; StatusChange is only logged.
      if (e.Mode == PowerModes.Resume)
      {
        OnPowerResume?.Invoke(this, EventArgs.Empty);
      }
      else if (e.Mode == PowerModes.Suspend)
      {
        OnEnterSleepMode?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Lets the service's executable through the Windows firewall: its rule is made anew, so a moved
    /// executable gets a rule for its new path.
    /// </summary>
    public void ConfigFirewall()
    {
      try
      {
        var exePath = Environment.ProcessPath;
        var ruleName = RaConfigStatic.ServiceUriName;
        // The exit codes of both netsh runs are not checked, so a failed delete, such as when no
        // rule exists yet, does not stop the add.
        RunNetsh($"advfirewall firewall delete rule name=\"{ruleName}\"");
        RunNetsh($"advfirewall firewall add rule name=\"{ruleName}\" dir=in action=allow program=\"{exePath}\" enable=yes");
      }
      catch (Exception e)
      {
        Logger.Error($"{ClsName}.ConfigFirewall", e);
      }
    }

    private static void RunNetsh(string arguments)
    {
      using var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("netsh", arguments)
      {
        CreateNoWindow = true,
        UseShellExecute = false
      });
      // Waits at most 30 s for netsh. Process.Start can return null, and the null-conditional call
      // skips the wait in that case.
      process?.WaitForExit(30000);
    }

    public void Terminate()
    {
      // Ends the message loop started in CreateHiddenForm, which lets Application.Run return.
      Application.Exit();
    }
  }
}
