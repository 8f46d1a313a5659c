/*
 * Provides Windows unattended access by reading logged-on user sessions through WinApiProcesses
 * and turning them into shared LoggedOnUser records. Active users exclude locked and secured
 * sessions. When one user must be picked, the console session wins, otherwise the first listed
 * user. EvaluateSession chooses a target session from a user name, or from the console secure
 * desktop when no name is given. FindValidAppProcess then looks in that session for a responding
 * console app process that was not auto-started.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.Versioning;
using GalroLio.Common;
using GalroLio.CorpServices;
using GalroLio.MacOsApi;
using GalroLio.Server;
using GalroLio.WinApi;

namespace JaldaNo;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public class WinUnattendedAccess : IUnattendedAccess
{
	private const string ClsName = "WinUnattendedAccess";

	/// <summary>
	/// Keeps the order from CoreGetActiveUsers and returns an empty list when no session qualifies.
	/// </summary>
	public List<LoggedOnUser> GetActiveUsers(bool useFullName)
	{
		List<LoggedOnUser> winUsers = new List<LoggedOnUser>();
		foreach (GalroLio.WinApi.WinApiProcesses.LoggedOnUser winLoggedOnUser in CoreGetActiveUsers())
		{
			winUsers.Add(DecodeWinLoggedOnUser(winLoggedOnUser, useFullName));
		}
		return winUsers;
	}

	private List<GalroLio.WinApi.WinApiProcesses.LoggedOnUser> CoreGetActiveUsers()
	{
		// Drops locked and secured sessions, so every caller only sees sessions whose desktop is
		// open.
		return WinApiProcesses.GetActiveLoggedOnUsers().Where((GalroLio.WinApi.WinApiProcesses.LoggedOnUser user) => !user.IsLocked && !user.IsSecuredSession).ToList();
	}

	public LoggedOnUser GetActiveUser(bool useFullName)
	{
		List<GalroLio.WinApi.WinApiProcesses.LoggedOnUser> winUsers = CoreGetActiveUsers();
		if (winUsers.Count == 0)
		{
			// No unlocked, unsecured session exists, so the type's default value is returned.
			return default;
		}
		// A console session is preferred; if none exists, the first session in the list is used.
		GalroLio.WinApi.WinApiProcesses.LoggedOnUser activeUser = winUsers.FirstOrDefault((GalroLio.WinApi.WinApiProcesses.LoggedOnUser item) => item.IsConsoleSession) ?? winUsers[0];
		return DecodeWinLoggedOnUser(activeUser, useFullName);
	}

	private LoggedOnUser DecodeWinLoggedOnUser(GalroLio.WinApi.WinApiProcesses.LoggedOnUser winLoggedOnUser, bool useFullName)
	{
		if (winLoggedOnUser == null)
		{
			return default;
		}
		return new LoggedOnUser
		{
			Name = (useFullName ? winLoggedOnUser.FullName : winLoggedOnUser.UserName),
			SessionId = winLoggedOnUser.SessionId
		};
	}

	/// <summary>
	/// Uses the same selection rule as GetActiveUser but returns the raw WinApi record, or null
	/// when the list is empty.
	/// </summary>
	private GalroLio.WinApi.WinApiProcesses.LoggedOnUser GetActiveUserCore()
	{
		List<GalroLio.WinApi.WinApiProcesses.LoggedOnUser> winUsers = CoreGetActiveUsers();
		if (winUsers.Count == 0)
		{
			return null;
		}
		return winUsers.FirstOrDefault((GalroLio.WinApi.WinApiProcesses.LoggedOnUser item) => item.IsConsoleSession) ?? winUsers[0];
	}

	public GalroLio.Common.UnattendedAccessDisconnect.Mode ResolveDisconnectMode()
	{
		// The checks run in order: no console user gives Lost, an inactive one gives Hidden, a
		// locked one gives Locked, and anything else gives Unlocked.
		GalroLio.WinApi.WinApiProcesses.LoggedOnUser consoleUser = WinApiProcesses.GetLoggedOnUsers(true).Find((GalroLio.WinApi.WinApiProcesses.LoggedOnUser user) => user.IsConsoleSession);
		if (consoleUser == null)
		{
			return GalroLio.Common.UnattendedAccessDisconnect.Mode.Lost;
		}
		if (!consoleUser.IsActive)
		{
			return GalroLio.Common.UnattendedAccessDisconnect.Mode.Hidden;
		}
		if (consoleUser.IsLocked)
		{
			return GalroLio.Common.UnattendedAccessDisconnect.Mode.Locked;
		}
		return GalroLio.Common.UnattendedAccessDisconnect.Mode.Unlocked;
	}

	public bool ProcessSwitchUserCase(out bool executed)
	{
		executed = false;
		GalroLio.WinApi.WinApiProcesses.LoggedOnUser consoleUser = (from user in WinApiProcesses.GetActiveLoggedOnUsers()
			where user.IsConsoleSession
			select user).FirstOrDefault();
		// With no active console user there is nothing to switch, so this returns true while
		// executed stays false.
		if (consoleUser == null)
		{
			return true;
		}
		bool result;
		try
		{
			bool switchable = true;
			// Windows versions below 6.1 log the user off instead of switching. For example, 6.0
			// gives logoff and 6.1 gives switch.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && ((Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor < 1) || Environment.OSVersion.Version.Major < 6))
			{
				switchable = false;
			}
			Logger.Notice("WinUnattendedAccess.ProcessSwitchUserCase: " + (switchable ? "switch" : "logoff"));
			result = WinApiProcesses.SwitchOrLogoffUser(switchable, consoleUser.SessionId, out var error);
			// A non-empty error is rethrown so the catch logs it and returns false with executed
			// still false.
			if (!string.IsNullOrEmpty(error))
			{
				throw new Exception("SwitchOrLogoffUser error: " + error);
			}
			executed = true;
		}
		catch (Exception ex)
		{
			result = false;
			Logger.Error("WinUnattendedAccess.ProcessSwitchUserCase", ex);
		}
		return result;
	}

	public int EvaluateSession(string userName, out bool onSecureDesktop, out string error)
	{
		int sessionId = 0;
		error = string.Empty;
		if (string.IsNullOrEmpty(userName))
		{
			// An empty user name targets the secure desktop. In boot restore mode, onSecureDesktop
			// is true only when FindAppProcess(0) returns 0, and the session is the console
			// session's ID.
			if (HardwareId.IsBootRestoreMode)
			{
				onSecureDesktop = CommonRaOsObjects.RaApp.FindAppProcess(0) == 0;
				sessionId = (int)WinApiProcesses.GetSessions().FirstOrDefault(WinApiProcesses.IsConsoleSession).SessionID;
			}
			else
			{
				onSecureDesktop = true;
				sessionId = (int)WinApiProcesses.ResolveSwitchUserSessionId(uint.MaxValue);
			}
			if (sessionId == 0)
			{
				error = "console secure desktop session not found";
			}
		}
		else
		{
			onSecureDesktop = false;
			GalroLio.WinApi.WinApiProcesses.LoggedOnUser user = (from loggedOnUser in WinApiProcesses.GetActiveLoggedOnUsers()
				where loggedOnUser.UserName == userName
				select loggedOnUser).FirstOrDefault();
			if (user == null)
			{
				error = "selected user session is inactive";
			}
			else
			{
				sessionId = user.SessionId;
				onSecureDesktop = WinApiProcesses.IsSecureDesktopSession((uint)sessionId, null);
			}
		}
		// A session ID of 0 counts as not found and becomes -1, including for a named user whose
		// session reports 0.
		if (sessionId == 0)
		{
			sessionId = -1;
		}
		return sessionId;
	}

	public Process FindValidAppProcess(int sessionId)
	{
		Process result = null;
		Process[] raProcesses = Process.GetProcessesByName(RaConfigStatic.ConsoleProcessName);
		// Once the server has been registered by an app event, this returns null whatever
		// processes are running.
		if (!ConnectionsState.Instance.IsSetServerRegisteredByAppEvent())
		{
			// The process must be in the requested session, still running, responding, and not
			// auto-started.
			result = raProcesses.FirstOrDefault((Process item) => item.SessionId == sessionId && !item.HasExited && item.Responding && !IsAutoStartedRaProcess(item.Id));
		}
		return result;
	}

	private bool IsAutoStartedRaProcess(int processId)
	{
		string commandLine = null;
		// Any WMI failure is swallowed, including a null CommandLine value, leaving commandLine
		// null so the process counts as not auto-started.
		try
		{
			using ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {processId}");
			using IEnumerator<ManagementObject> enumerator = searcher.Get().Cast<ManagementObject>().GetEnumerator();
			if (enumerator.MoveNext())
			{
				ManagementObject obj = enumerator.Current;
				commandLine = obj["CommandLine"].ToString();
			}
		}
		catch
		{
		}
		if (!string.IsNullOrEmpty(commandLine))
		{
			// This is a case-insensitive substring test, so any command line containing "auto"
			// anywhere, such as "/AutoStart", matches.
			return commandLine.Contains("auto", StringComparison.CurrentCultureIgnoreCase);
		}
		return false;
	}

	public bool AppStartRequired(bool onSecureDesktop)
	{
		bool startRequired = true;
		// On the login screen's secure desktop the app does not need starting.
		if (onSecureDesktop)
		{
			Logger.Notice("WinUnattendedAccess.StartApplication: start app not required on login screen");
			startRequired = false;
		}
		return startRequired;
	}
}
