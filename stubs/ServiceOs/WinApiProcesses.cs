// Stand-in for the Windows process and session API (WTS sessions, user tokens, desktops,
// CreateProcessAsUser) that the service calls on Windows. This machine has no Windows sessions:
// the lists are empty and a start runs the program as this process's user. Only the members
// that the service calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace GalroLio.WinApi
{
    public static class WinApiProcesses
    {
        public class LoggedOnUser
        {
            public string UserName;
            public string FullName;
            public int SessionId;
            public bool IsActive;
            public bool IsLocked;
            public bool IsSecuredSession;
            public bool IsConsoleSession;
        }

        public class SessionInfo
        {
            public uint SessionID;
            public bool IsConsole;
        }

        public class StartAsUserException : Exception
        {
            public StartAsUserException(string message) : base(message)
            {
            }
        }

        public class StartAsUser
        {
            public string AppPath;
            public string CmdLine;
            public string WorkDir;
            public bool OnSecureDesktop;
            public int SessionId;
            public bool Visible;
            public bool AlwaysAsSystem;
            public List<string> AdditionalEnvironmentVariables;

            public int Start()
            {
                var info = new ProcessStartInfo(AppPath, CmdLine ?? string.Empty) { WorkingDirectory = WorkDir ?? string.Empty, UseShellExecute = false };
                foreach (var variable in AdditionalEnvironmentVariables ?? new List<string>())
                {
                    var parts = variable.Split('=', 2);
                    info.Environment[parts[0]] = parts.Length > 1 ? parts[1] : string.Empty;
                }
                try
                {
                    return Process.Start(info)?.Id ?? 0;
                }
                catch (Exception e)
                {
                    throw new StartAsUserException(e.Message);
                }
            }
        }

        public static List<LoggedOnUser> GetActiveLoggedOnUsers() => new List<LoggedOnUser>();

        public static List<LoggedOnUser> GetLoggedOnUsers(bool includeLocked) => new List<LoggedOnUser>();

        public static List<SessionInfo> GetSessions() => new List<SessionInfo>();

        public static bool IsConsoleSession(SessionInfo session) => session.IsConsole;

        public static uint ResolveSwitchUserSessionId(uint sessionId) => 0;

        public static bool SwitchOrLogoffUser(bool switchUser, int sessionId, out string error)
        {
            error = "no user sessions on this machine";
            return false;
        }

        public static bool IsSecureDesktopSession(uint sessionId, string desktopName = null) => false;

        public static uint GetActiveSessionId(bool includeLocked, bool consoleFirst) => 0;
    }
}
