/*
 * Implements unattended-access session queries for macOS from the utmpx session list. Each
 * session's Pid is used as its session id throughout. Locked state comes from SdFiles, and active
 * users are the sessions that are not locked. EvaluateSession resolves a session either for a user
 * name or for the secure desktop. ProcessSwitchUserCase sends a lock command to the app process
 * that runs in the unlocked session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GalroLio.MacOsApi;
using GalroLio.Common.Sd;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.DirectConnection;

namespace JaldaNo
{
  public class MacUnattendedAccess : IUnattendedAccess
  {
    private const string ClsName = nameof(MacUnattendedAccess);

    public List<LoggedOnUser> GetActiveUsers(bool useFullName)
    {
      var utmpxEntryList = UserSessions.EnumSessions();
      var list = new List<LoggedOnUser>();
      foreach (var utmpxEntry in utmpxEntryList)
      {
        if (!SdFiles.Instance.IsSessionLocked((int)utmpxEntry.Pid, out var _))
        {
          list.Add(DecodeUtmpxEntry(utmpxEntry));
        }
      }

      return list;
    }

    public LoggedOnUser GetActiveUser(bool useFullName)
    {
      var list = GetActiveUsers(useFullName);
      // When no session is unlocked, an empty LoggedOnUser is returned rather than null.
      return list.Count == 0 ? new LoggedOnUser() : list[0];
    }

    private LoggedOnUser DecodeUtmpxEntry(UserSessions.UtmpxEntryDecoded utmpxEntry)
    {
      return new LoggedOnUser { Name = utmpxEntry.User, SessionId = (int)utmpxEntry.Pid };
    }

    public UnattendedAccessDisconnect.Mode ResolveDisconnectMode()
    {
      // Only the first listed session decides the mode: locked gives DisconnectViewer, unlocked
      // gives HardwareReset, and no sessions gives Default.
      var list = UserSessions.EnumSessions();
      if (list.Count == 0)
      {
        return UnattendedAccessDisconnect.Mode.Default;      
      }

      var isLocked = SdFiles.Instance.IsSessionLocked((int) list[0].Pid, out var _);
      return isLocked 
        ? UnattendedAccessDisconnect.Mode.DisconnectViewer 
        : UnattendedAccessDisconnect.Mode.HardwareReset;      
    }

    /// <summary>
    /// Returns true on every path. executed is true only when a lock command was sent.
    /// </summary>
    public bool ProcessSwitchUserCase(out bool executed)
    {
      executed = false;
      var list = UserSessions.EnumSessions();
      if (list.Count == 0)
      { 
        return true;
      }

      var activeSessionId = 0u;
      // The loop does not stop at a match, so with several unlocked sessions the last one in the
      // list wins.
      foreach (var utmpxEntry in list)
      {
        if (!SdFiles.Instance.IsSessionLocked((int)utmpxEntry.Pid, out var _))
        {
          activeSessionId = utmpxEntry.Pid;
        }
      }

      // If every session is locked, nothing is sent.
      if (activeSessionId == 0)
      {
        return true;
      }

      // Looks for a stored item whose session matches and whose process is still running. The
      // command goes to that process's MacApp channel, and only the first match is used.
      var itemNameList = ((BufferFile)SdFiles.Instance).Enumerate();
      foreach (var itemName in itemNameList)
      {
        try
        {
          var data = SdFiles.FromDict(((BufferFile)SdFiles.Instance).GetResult(itemName));
          if (data.SessionId == activeSessionId && ProcessHelper.IsRunning((int) data.ProcessId))
          {
            RaServiceAsNetServer.Instance.SendNetCommand(
              command: RaCommands.Cmd.LockMacOsSession,
              data: null,
              identity: new RaChannelConnectionIdentity
              {
                Type = RaChannelConnectionType.MacApp,
                Id = data.ProcessId.ToString()
              });
            executed = true;
            break;
          }
        }
        catch
        {
        }
      }

      return true;
    }


    public int EvaluateSession(string userName, out bool onSecureDesktop, out string error)
    {
      onSecureDesktop = false;

      // Both null and empty names select the secure desktop.
      if (string.IsNullOrEmpty(userName))
      {
        onSecureDesktop = true;
        return GetSecureDesktopSession(out error);
      }

      return GetUserSession(userName, out error);
    }

    /// <summary>
    /// Scans up to 101 times, with i running from 0 to 100. The 99 sleeps of 100 ms between scans
    /// give roughly 10 s before the error is returned. A session in secure mode is preferred.
    /// Otherwise a non-secure item whose process reports a locked session is taken. On failure the
    /// result is -1.
    /// </summary>
    private int GetSecureDesktopSession(out string error)
    {
      error = null;
      const int Tries = 100;
      for (var i = 0;; i++)
      {
        // search sd session
        var sessionsData = SdFiles.Instance.GetSessionsData();
        if (sessionsData.Count > 0)
        {
          // search sd session
          var secureModeSessionItem = sessionsData.FirstOrDefault(item => item.SecureMode);
          if (secureModeSessionItem != null)
          {
            return secureModeSessionItem.SessionId;
          }

          // secure session not found, search consil session
          foreach (var itemData in sessionsData)
          {
            if (
              !itemData.SecureMode &&
              SdFiles.Instance.IsProcessSessionLocked(itemData.ProcessId, out var locked) &&
              locked
            )
            {
              return itemData.SessionId;
            }
          }
        }

        if (i == Tries)
        {
          break;
        }

        if (i > 0) // do sleep from second iteration
        {
          ThreadHelper.Sleep(delay: 100);
        }
      }

      error = "console secure desktop session not found";
      return -1;
    }

    private int GetUserSession(string userName, out string error)
    {
      error = null;
      var activeSessions = UserSessions.EnumSessions();
      foreach (var session in activeSessions)
      {
        // Exact, case-sensitive match; the first matching session is returned.
        if (session.User == userName)
        {
          return (int) session.Pid;
        }
      }

      error = "selected user session is inactive";
      return -1;
    }


    public Process FindValidAppProcess(int sessionId)
    {
      var processId = CommonRaOsObjects.RaApp.FindAppProcess(sessionId);
      if (processId > 0)
      {
        // Process.GetProcessById throws if the process has exited since the lookup.
        return Process.GetProcessById(processId);
      }

      return null;
    }


    public bool AppStartRequired(bool onSecureDesktop)
    {
      var blStartRequired = true;

      if (onSecureDesktop)
      {
        Logger.Notice($"{ClsName}.StartApplication: start app not required on login screen");
        blStartRequired = false;
      }

      return blStartRequired;
    }
  }
}
