/*
 * Picks the Windows or macOS implementation of the service's OS-specific parts at run time. Any
 * non-Windows OS gets the macOS classes.
 */
using System;
using System.Runtime.Versioning;
using GalroLio.Common;

namespace JaldaNo
{
  public class ServiceOsObjects
  {
    public static IUnattendedAccess UnattendedAccess { get; }
  
    /// <summary>
    /// UnattendedAccess is created once, when the type is first used, and the same instance is
    /// shared afterwards. The two factory methods below instead return a new object on each call.
    /// </summary>
    static ServiceOsObjects()
    {
      if (OperatingSystem.IsWindows())
      {
        UnattendedAccess = new WinUnattendedAccess();
      }
      else
      {
        UnattendedAccess = new MacUnattendedAccess();
      }
    }

    public static IServiceApp NewServiceApp()
    {
      if (OperatingSystem.IsWindows())
      {
        return new WinServiceApp();
      }
      else
      {
        return new MacServiceApp();
      }
    }

    public static IServiceAppControlHelper NewAppControlHelper()
    {
      if (OperatingSystem.IsWindows())
      {
        return new WinServiceAppControlHelper();
      }
      else
      {
        return new MacServiceAppControlHelper();
      }
    }
  }
}
