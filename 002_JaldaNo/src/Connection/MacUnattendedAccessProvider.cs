using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Abstractions;

namespace Connection
{
  /// <summary>
  /// macOS unattended-access lookups over console sessions, based on whether each shows a secure
  /// desktop.
  /// </summary>
  public class MacUnattendedAccessProvider : IFileItemSource
  {
    private const string Source = "MacUnattendedAccess";

    /// <summary>
    /// Lists only sessions without a secure desktop; logout is not used.
    /// </summary>
    public List<PendingRequest> GetItems(bool logout)
    {
      var sessions = B.SessionEnumerator.GetSessions();
      var loggedOnUsers = new List<PendingRequest>();
      foreach(var session in sessions)
      {
        bool secureFound;
        if(!g.SessionManager.GetInstance().IsSecureDesktopSession(unchecked((int)session.SessionId), out secureFound))
          loggedOnUsers.Add(ToLoggedOnUser(session));
      }
      return loggedOnUsers;
    }
    
    /// <summary>
    /// Returns the first such session, or null when there is none.
    /// </summary>
    public PendingRequest GetItem(bool logout)
    {
      var users = GetItems(logout);
      if(users.Count == 0)
        return default(PendingRequest);

      return users[0];
    }

    private PendingRequest ToLoggedOnUser(B.SessionEnumerator.SessionInfo session)
    {
      var loggedOnUser = new PendingRequest()
      {
        Text = session.UserName,
        Code = (int) session.SessionId
      };
      return loggedOnUser;
    }

    public GalroLio.Common.UnattendedAccessDisconnect.Mode GetDisconnectMode()
    {
      var consoleSessions = B.SessionEnumerator.GetSessions();
      if(consoleSessions.Count == 0)
        return GalroLio.Common.UnattendedAccessDisconnect.Mode.Unspecified;
      
      bool secureFound;
      if(g.SessionManager.GetInstance().IsSecureDesktopSession(unchecked((int) consoleSessions[0].SessionId), out secureFound))
        return GalroLio.Common.UnattendedAccessDisconnect.Mode.SecureDesktop;
        
      return GalroLio.Common.UnattendedAccessDisconnect.Mode.NotSecureDesktop;
    }

    /// <summary>
    /// Always returns true; success is set only when a lock command was sent. If several sessions
    /// lack a secure desktop, the last one listed is used.
    /// </summary>
    public bool TryGetReady(out bool success)
    {
      success = false;
      var consoleSessions = B.SessionEnumerator.GetSessions();
      if(consoleSessions.Count == 0)
        return true;

      var sessionWithoutSecureDesktop = 0u;
      foreach(var consoleSession in consoleSessions)
      {
        bool secureFound;
        if(!g.SessionManager.GetInstance().IsSecureDesktopSession(unchecked((int) consoleSession.SessionId), out secureFound))
          sessionWithoutSecureDesktop = consoleSession.SessionId;
      }
      
      // A session id of 0 is taken to mean no session without a secure desktop was found.
      if(sessionWithoutSecureDesktop == 0u)
        return true;

      // Per-process failures are swallowed so one bad pid does not stop the scan; at most one lock
      // command is sent.
      foreach(var pid in g.SessionManager.GetInstance().GetRunningProcessIds())
      {
        try
        {
          var activeSession = g.SessionManager.GetProcessSessionInfo(g.SessionManager.GetInstance().GetPidSessionId(pid));
          if(activeSession.SessionId == sessionWithoutSecureDesktop && b.ProcessMonitor.SessionHasSecureDesktopApp(activeSession.ProcessId))
          {
            var ipc = RaNetServerService.GetInstance();
            string controlCommand = "LockMacOsSession";
            D.ChannelMessage rc = new D.ChannelMessage();
            rc.Add(GalroLio.DirectConnection.RaChannelConnectionType.LocalStateCommands);
            rc.Add(activeSession.ProcessId.ToString());
            ipc.SendCommand(controlCommand, null, rc, null, null);
            success = true;
            break;
          }
        }
        catch
        {
          // Ignore
        }
      }

      return true;
    }
    
    /// <summary>
    /// An empty name selects the session showing the secure desktop; otherwise the session is
    /// matched by user name.
    /// </summary>
    public int Connect(string userName, out bool selectedUser, out string error)
    {
      if(string.IsNullOrEmpty(userName))
      {
        selectedUser = true;
        return GetActiveUserSessionId(out error);
      }
 
      selectedUser = false;
      return GetActiveUserSessionId(userName, out error);
    }
    
    /// <summary>
    /// Polls up to 101 times, with no delay before the second try and 100 ms before each later one,
    /// so about 10 s in all. Returns -1 with an error when none is found.
    /// </summary>
    private int GetActiveUserSessionId(out string error)
    {
      error = null;
      var retry = 0;
      List<g.SessionManager.SessionRecord> sessions;
      g.SessionManager.SessionRecord sessionInfo;
      bool secureFound = false;
      while(true)
      {
        sessions = g.SessionManager.GetInstance().GetConsoleSessions();
        if(sessions.Count > 0)
        {
          // A session already flagged with a secure desktop wins before sessions are probed one by
          // one.
          sessionInfo = sessions.FirstOrDefault(r => r.AppSecureDesktopFound);
          if(sessionInfo != null)
            return sessionInfo.SessionId;

          foreach(var session in sessions)
          {
            if(!session.AppSecureDesktopFound && g.SessionManager.GetInstance().CheckSecureDesktop(session.ProcessId, ref secureFound) && secureFound)
            {
              return session.SessionId;
            }
          }
        }

        if(retry == 100)
          break;

        if(retry > 0)
          B.TaskDelayer.Delay(100, null);

        retry++;
      }

      error = "console secure desktop session not found";
      return -1;
    }
    
    /// <summary>
    /// Takes the first session whose user name matches exactly, case included.
    /// </summary>
    private int GetActiveUserSessionId(string userName, out string error)
    {
      error = null;
      foreach(var hostSession in B.SessionEnumerator.GetSessions())
      {
        if(hostSession.UserName == userName)
          return unchecked((int) hostSession.SessionId);
      }
      error = "selected user session is inactive";
      return -1;
    }
    
    /// <summary>
    /// Returns null when no matching process id is found.
    /// </summary>
    public Process FindProcess(int sessionId)
    {
      var pid = f.AppProcessManager.GetInstance().GetSessionNo1WinProcess(sessionId);
      if(pid > 0)
        return Process.GetProcessById(pid);
        
      return null;
    }
    
    /// <summary>
    /// No app start is needed on the login screen.
    /// </summary>
    public bool Validate(bool loginScreen)
    {
      var startProcess = true;
      if(loginScreen)
      {
        Log.Info($"{Source}.StartApplication: start app not required on login screen");
        startProcess = false;
      }
      return startProcess;
    }
  }
}
