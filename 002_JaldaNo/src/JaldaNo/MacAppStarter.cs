/*
 * Starts the UI agent on macOS and waits for its process to appear in the given session. Start
 * returns early with 0 on the secure desktop or when the command line lacks "auto". Otherwise it
 * issues a watch-path demand for the UI start path and hands over to WaitForUiAgent.
 * WaitForUiAgent polls for the agent's process and returns its id.
 */
using System;
using System.Diagnostics;
using GalroLio.Common;
using GalroLio.MacOsApi;

namespace JaldaNo
{
  public class MacAppStarter
  {
    private const string ClsName = nameof(MacAppStarter);
    private const int UiAgentStartTimeoutSeconds = 60;

    public static int Start(string cmdLine, bool onSecureDesktop, int sessionId)
    {
      if (onSecureDesktop)
      {
        Logger.Warn($"{ClsName}.Start({cmdLine}, {onSecureDesktop}) cancelled, r1");
        return 0;
      }

      // The check is a case-sensitive substring test, and cmdLine must not be null.
      if (!cmdLine.Contains("auto"))
      {
        Logger.Warn($"{ClsName}.Start({cmdLine}, {onSecureDesktop}) cancelled, r2");
        return 0;
      }

      MacRaApp.IssueAgentWatchPathDemand(RaFolders.UiMacStartPath());
      return WaitForUiAgent(sessionId);
    }

    private static int WaitForUiAgent(int sessionId)
    {
      var methodName = $"{ClsName}.WaitForUiAgent";
      Logger.Notice(methodName);

      var processId = 0;
      var sw = new Stopwatch();
      sw.Start();

      // Polls every 250 ms until FindProcess gives a positive id or more than 60 000 ms (60 ×
      // 1000) pass, which is roughly 240 polls. On timeout the last non-positive result is
      // returned.
      while (true)
      {
        processId = MacUiAppFiles.Instance.FindProcess(sessionId);
        if (processId > 0)
        {
          break;
        }

        if (sw.ElapsedMilliseconds > UiAgentStartTimeoutSeconds * 1000)
        {
          Logger.Error(methodName + ": timeout exceeded");
          break;
        }

        ThreadHelper.Sleep(250);
      }

      sw.Stop();
      return processId;
    }
  }
}
