/*
 * Lists Windows user sessions that are neither connected nor remote-connected and turns them into
 * PendingRequest items, whose Text is either the user name or the result of UnlockUser and whose
 * Code is the session id. GetItem and GetUnattendedAccessUserSessionEx pick the first locked
 * session and otherwise the first session. GetDisconnectMode sorts the locked session's
 * screen-lock state into a disconnect mode. TryGetReady switches or logs off a locked user,
 * Connect resolves a session id from a user name or the console, and FindProcess looks for a
 * usable console process in that session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.Versioning;
using Abstractions;
using GalroLio.Common;
using GalroLio.CorpServices;
using Cloud.Backup.RM.SIO;

namespace Connection
{
    [SupportedOSPlatform("windows")]
    public class UnattendedAccessService : IFileItemSource
    {
        private const string LOG_TAG = "WinUnattendedAccess";

        /// <summary>
        /// Builds one item per session from GetUserSessions, so it returns an empty list when none
        /// qualify; with needUnlock set, UnlockUser is called for every session.
        /// </summary>
        public List<PendingRequest> GetItems(bool needUnlock)
        {
            var result = new List<PendingRequest>();
            foreach (var us in GetUserSessions())
            {
                result.Add(ToUnattendedAccessUserSessions(us, needUnlock));
            }
            return result;
        }
        /// <summary>
        /// Keeps only sessions from GetUsersRdp where both connected and remote_connected are
        /// false.
        /// </summary>
        private List<UserSessionEx.UserSession> GetUserSessions()
        {
            return Enumerable.
                Where(UserSessionEx.GetUsersRdp(), userSession => !userSession.connected && !userSession.remote_connected).
                ToList();
        }

        /// <summary>
        /// With sessions [A unlocked, B locked] this returns B; with [A, C] both unlocked it
        /// returns A; with no sessions it returns an empty PendingRequest.
        /// </summary>
        public PendingRequest GetItem(bool needUnlock)
        {
            var sessions = GetUserSessions();
            if (sessions.Count == 0)
                return new PendingRequest();

            var us = Enumerable.FirstOrDefault(sessions, userSession => userSession.locked);
            if (us == null)
                us = sessions[0];
            return ToUnattendedAccessUserSessions(us, needUnlock);
        }
        /// <summary>
        /// A null session yields an empty PendingRequest rather than an item with default fields
        /// filled from a session.
        /// </summary>
        private PendingRequest ToUnattendedAccessUserSessions(UserSessionEx.UserSession us, bool needUnlock)
        {
            if (us == null)
                return new PendingRequest();
            return new PendingRequest
            {
                Text = needUnlock ? us.UnlockUser() : us.user_name,
                Code = us.session_id
            };
        }
        /// <summary>
        /// Uses the same locked-first selection as GetItem but returns the raw session, or null
        /// when nothing qualifies.
        /// </summary>
        private UserSessionEx.UserSession GetUnattendedAccessUserSessionEx()
        {
            var sessions = GetUserSessions();
            if (sessions.Count == 0)
                return null;

            var us = Enumerable.FirstOrDefault(sessions, userSession => userSession.locked);
            if (us == null)
                us = sessions[0];
            return us;
        }

        /// <summary>
        /// Reads GetUserSessions(true) rather than the filtered RDP list, so a connected locked
        /// session still counts. The checks run in order: no locked session, then not strict, then
        /// connected, then the remaining case.
        /// </summary>
        public GalroLio.Common.UnattendedAccessDisconnect.Mode GetDisconnectMode()
        {
            var us = UserSessionEx.GetUserSessions(true).Find(userSession => userSession.locked);
            if (us == null)
                return GalroLio.Common.UnattendedAccessDisconnect.Mode.Closed;
            if (!us.strictScreenlock)
                return GalroLio.Common.UnattendedAccessDisconnect.Mode.NotStrictScreenlock;

            if (us.connected)
                return GalroLio.Common.UnattendedAccessDisconnect.Mode.ScreenlockedAndPasswordEntered;

            return GalroLio.Common.UnattendedAccessDisconnect.Mode.ScreenlockedWithoutPasswordEntered;
        }

        /// <summary>
        /// With no locked session nothing needs doing, so it returns true and leaves needStartApp
        /// false.
        /// </summary>
        public bool TryGetReady(out bool needStartApp)
        {
            needStartApp = false;
            var us = UserSessionEx.GetUsersRdp().FirstOrDefault(userSession => userSession.locked);
            if (us == null)
                return true;

            try
            {
                bool usingSwitch = true;
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // Version 6.0 or any major below 6 falls back to logoff, while 6.1 and later
                    // use switch.
                    if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor < 1 ||
                        Environment.OSVersion.Version.Major < 6)
                        usingSwitch = false;
                }
                Log.Info($"{LOG_TAG}.ProcessSwitchUserCase: {(usingSwitch ? "switch" : "logoff")}");
                string message = null;
                bool res = UserSessionEx.SwitchOrLogoffUser(usingSwitch, us.session_id, ref message);
                // A non-empty message counts as failure even when res is true; the throw lands in
                // the catch, which returns false with needStartApp still false.
                if (!string.IsNullOrEmpty(message))
                    throw new Exception($"SwitchOrLogoffUser error: {message}");
                needStartApp = true;
                return res;
            }
            catch (Exception ex)
            {
                Log.Trace(LOG_TAG + ".ProcessSwitchUserCase", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the resolved session id, or -1 when none was found; message stays empty on
        /// success.
        /// </summary>
        public int Connect(string userName, out bool directSessionFound, out string message)
        {
            int currentSessionId = 0;
            message = String.Empty;

            if (String.IsNullOrEmpty(userName))
            {
                if (HardwareId.IsBootRestoreMode)
                {
                    // directSessionFound is true only when Change(0) returns 0; the session id
                    // comes from the first active session, or 0 when there is none.
                    directSessionFound = AppProcessManager.GetCurrentEx().Change(0) == 0;
                    currentSessionId = (int)(UserSessionEx.GetSessionsInfo().
                        FirstOrDefault(UserSessionEx.IsActive)?.SessionId ?? 0);
                }
                else
                {
                    directSessionFound = true;
                    currentSessionId = (int)UserSessionEx.GetConsoleSession(0xFFFFFFFF);
                }
                if (currentSessionId == 0)
                {
                    message = "console secure desktop session not found";
                }
            }
            else
            {
                directSessionFound = false;
                // Takes the first session whose user_name matches exactly. This list is not
                // filtered by connection state.
                var userSession = UserSessionEx.GetUsersRdp().FirstOrDefault(us => us.user_name == userName);
                if (userSession == null)
                {
                    message = "selected user session is inactive";
                }
                else
                {
                    currentSessionId = userSession.session_id;
                    directSessionFound = UserSessionEx.GetNewSessionInstance((uint)currentSessionId, null);
                }
            }

            // Maps 0 to -1, so a matched session whose id is 0 also returns -1, with an empty
            // message.
            if (currentSessionId == 0) currentSessionId = -1;
            return currentSessionId;
        }
        /// <summary>
        /// Returns null in agent-session mode, or when no process in the session is alive,
        /// responding and not an auto-started one.
        /// </summary>
        public Process? FindProcess(int sessionId)
        {
            Process consoleProcess = null;
            var processes = Process.GetProcessesByName(RaConfigStatic.ConsoleProcessName);
            if (!AppState.GetInstance().IsInAgentSessionMode())
            {
                consoleProcess = processes.FirstOrDefault(process => (process.SessionId == sessionId &&
                                                                      !process.HasExited && process.Responding &&
                                                                      !IsAutoRaConsoleProcess(process.Id)));
            }
            return consoleProcess;
        }

        private bool IsAutoRaConsoleProcess(int pid)
        {
            string commandLine = null;
            try
            {
                // Any WMI failure, including a null CommandLine making ToString throw, is
                // swallowed and leaves commandLine null, so the result is false.
                foreach (ManagementObject process in new ManagementObjectSearcher($"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {pid}"
                        ).Get().Cast<ManagementObject>())
                {
                    commandLine = process["CommandLine"].ToString();
                    break;
                }
            }
            catch
            {
            }

            // The match is case-insensitive on a substring, so a command line such as "-AutoStart"
            // also counts.
            return !string.IsNullOrEmpty(commandLine) && commandLine.Contains("auto", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Returns false only when loginScreen is true and logs that case; every other call returns
        /// true.
        /// </summary>
        public bool Validate(bool loginScreen)
        {
            bool startRequired = true;
            if (loginScreen)
            {
                Log.Info($"{LOG_TAG}.StartApplication: start app not required on login screen");
                startRequired = false;
            }
            return startRequired;
        }
    }
}
