/*
 * Starts the console executable from the service's own folder in the given Windows session, with
 * StartAsUser. On the secure desktop the process is started hidden. Otherwise it is started
 * visible with a compatibility-layer setting. The id of the new process is returned, or 0 when
 * starting fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Versioning;
using GalroLio.Common;
using GalroLio.WinApi;

namespace JaldaNo
{
  [SupportedOSPlatform("windows")]
  public class WinAppStarter
  {
    private const string ClsName = nameof(WinAppStarter);

    public static int Start(string cmdLine, bool onSecureDesktop, int sessionId)
    {
      var methodName = $"{ClsName}.Start";

      var processId = 0;
      try
      {
        var thisFolderName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var appPath = Path.Combine(thisFolderName, RaConfigStatic.ConsoleExecutableName);
        Logger.Notice($"{methodName} appPath={appPath}, cmdLine={cmdLine}, secure={onSecureDesktop}, sessionId={sessionId}");

        var startAsUser = new WinApiProcesses.StartAsUser
        {
          AppPath = appPath,
          CmdLine = cmdLine,
          WorkDir = thisFolderName,
          OnSecureDesktop = onSecureDesktop,
          SessionId = sessionId,
          Visible = !onSecureDesktop,
          AlwaysAsSystem = false
        };

        // __compat_layer=RunAsInvoker asks Windows to run the program with the caller's rights
        // instead of prompting for elevation. It is added only for the visible, user-desktop
        // start.
        if (!onSecureDesktop)
        {
          startAsUser.AdditionalEnvironmentVariables = new List<string>(1)
            {
              "__compat_layer=RunAsInvoker"
            };
        }

        processId = startAsUser.Start();

        Logger.Notice($"{methodName}, processId={processId}");
      }
      catch (WinApiProcesses.StartAsUserException e)
      {
        Logger.Error($"{methodName} failed: " + e.Message);
      }
      catch (Exception e)
      {
        Logger.Error($"{methodName}", e);
      }

      return processId;
    }
  }
}
