using System;
using System.IO;
using System.Reflection;
using GalroLio.Common;

namespace Abstractions
{
  [System.Runtime.Versioning.SupportedOSPlatform("windows")]
  public class WinAppLauncher
  {
    private const string Source = "WinAppStarter";

    /// <summary>
    /// Returns the new process id, or 0 when launch fails; failures are logged, never thrown.
    /// </summary>
    public static int StartConsoleApp(string cmdLine, bool secure, int sessionId)
    {
      var func = $"{Source}.Start";
      var pid = 0;

      try
      {
        // The console executable is looked up next to this assembly, which is also its working
        // directory.
        var appDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var path = Path.Combine(appDir, RaConfigStatic.ConsoleExecutableName);
        Log.Info($"{func} appPath={path}, cmdLine={cmdLine}, secure={secure}, sessionId={sessionId}");

        // A secure launch is not run as the session user; a non-secure one runs as that user.
        a.aa.LaunchOptions args = new()
        {
          ApplicationPath = path,
          CommandLine = cmdLine,
          WorkingDirectory = appDir,
          SessionId = sessionId,
          RunAsUser = !secure,
          InheritHandles = false,
          Secure = secure
        };

        // Only user launches get RunAsInvoker, so the compatibility layer runs them without asking
        // for elevation.
        if(secure == false)
        {
          args.EnvironmentVariables = [ "__compat_layer=RunAsInvoker" ];
        }
        
        pid = args.Start();
        Log.Info($"{func}, processId={pid}"); 
      }
      catch (a.aa.LaunchException ex)
      {
        Log.Warning(func + " failed: " + ex.Message);
      } 
      catch(Exception ex)
      {
        Log.Trace(func, ex);
      }
      
      return pid;
    }
    
  }

}
