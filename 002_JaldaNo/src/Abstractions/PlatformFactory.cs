using System;

namespace Abstractions
{

  /// <summary>
  /// Picks the Windows or macOS implementation of each platform helper from the running OS; every
  /// other OS gets the macOS one.
  /// </summary>
  public class PlatformFactory
  {
    private static readonly IFileItemSource _unattendedAccess;

    public static IFileItemSource GetUnattendedAccess()
    {
      return _unattendedAccess;
    }

    /// <summary>
    /// Runs once per process, so every caller of GetUnattendedAccess shares one instance.
    /// </summary>
    static PlatformFactory()
    {
      _unattendedAccess = OperatingSystem.IsWindows() ? new Connection.UnattendedAccessService() : new Connection.MacUnattendedAccessProvider();
    }

    public static IRunnable CreateServiceHost()
    {
      if(OperatingSystem.IsWindows())
        return new Connection.WinServiceHost();
      
      return new Connection.MacAppUninstallWatcher();
    }

    public static ITransferEvents CreateAppControlHelper()
    {
      if(OperatingSystem.IsWindows())
        return new Connection.WinAppControlHelper();
      
      return new Connection.MacAppControlHelper();
    }
  }
}
