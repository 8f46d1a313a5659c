/*
 * Starts the app process in a given session, with an argument string built from the desktop and
 * command-line flags, through the Windows or Mac launcher. Restart first terminates the current
 * process. It then starts a new one with the common-logon-start flag cleared, and sets the flag
 * again afterwards if it had been set. Every failure path logs and returns 0 instead of throwing.
 */
using System;
using System.Diagnostics;
using GalroLio.Common;
using F;
using f;

namespace Abstractions
{
    public class AppStarter
    {
        private const string LogPrefix = "AppStarter";

        /// <summary>
        /// Returns what ConditionalStart returns, or 0 if any step throws, including the
        /// termination or the flag calls.
        /// </summary>
        public int Restart(bool onSecureDesktop, int sessionId)
        {
            int r = 0;
            try
            {
                int processId = AppProcessManager.Instance.GetProcessId(0);
                Log.Info($"{LogPrefix}.Restart called for process {processId}, onSecureDesktop={onSecureDesktop}, sessionId={sessionId}");
                AppProcessManager.Instance.Terminate(0, true);
                // The flag is cleared only for the duration of the start call, and is set back to
                // true only when it was true before.
                bool wasCommonLogonStartMode = false;
                if (DesktopState.Instance.IsCommonLogonStartRequired())
                {
                    wasCommonLogonStartMode = true;
                    DesktopState.Instance.SetCommonLogonStartRequired(false);
                }
                // Command-line access is forced off here, so the arguments are always " auto" or "
                // auto secure".
                r = ConditionalStart(onSecureDesktop, sessionId, false);
                if (wasCommonLogonStartMode)
                {
                    DesktopState.Instance.SetCommonLogonStartRequired(true);
                }
            }
            catch (Exception e)
            {
                Log.Trace($"{LogPrefix}.Restart", e);
            }
            return r;
        }

        /// <summary>
        /// Returns 0 when sessionId is 0, when the app already runs in that session, or when
        /// building or launching throws. Otherwise it returns the launcher's result.
        /// </summary>
        public int ConditionalStart(bool onSecureDesktop, int sessionId, bool commandLineAccess = false, SysCmdApplication application = default)
        {
            string text = $"{LogPrefix}.ConditionalStart";
            Log.Info($"{text}: onSecureDesktop={onSecureDesktop}, sessionId={sessionId}, commandLineAccess={commandLineAccess}");
            if (sessionId == 0)
            {
                Log.Warning(text + ", missing sessionId");
                return 0;
            }
            if (ProcessFilter.IsAppStarted(sessionId))
            {
                Log.Info(text + ", app is already started");
                return 0;
            }
            try
            {
                Log.Info(text + ", app start required");
                return StartProcess(BuildArguments(onSecureDesktop, commandLineAccess, application), onSecureDesktop, sessionId);
            }
            catch (Exception e)
            {
                Log.Trace(text, e);
                return 0;
            }
        }

        /// <summary>
        /// The argument string has a leading space; for example, onSecureDesktop=true and
        /// commandLineAccess=false gives " auto secure".
        /// </summary>
        private string BuildArguments(bool onSecureDesktop, bool commandLineAccess, SysCmdApplication application)
        {
            string text = " auto";
            if (onSecureDesktop)
            {
                text += " secure";
            }
            if (commandLineAccess)
            {
                text = text + " " + CommandLineFormatter.Format(application);
            }
            return text;
        }

        public static int StartProcess(string arguments, bool onSecureDesktop, int sessionId)
        {
            // Every non-Windows platform goes to the Mac launcher.
            if (OperatingSystem.IsWindows())
            {
                return WinAppLauncher.StartConsoleApp(arguments, onSecureDesktop, sessionId);
            }
            return MacAppLauncher.TryStart(arguments, onSecureDesktop, sessionId);
        }
    }
}
