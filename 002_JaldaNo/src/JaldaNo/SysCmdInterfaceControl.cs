/*
 * Wraps one SysCmdInterface session around a command-line application. EnsureStart builds it once:
 * it closes running app processes, checks the PowerShell version when PowerShell is chosen, starts
 * the command log, and launches the application in the active session. Execute and Break forward
 * to the interface and record each action in the log. Exit tears the session down and closes app
 * processes again. Calls made before EnsureStart, or after Exit, are ignored.
 */
using GalroLio.Common;
using GalroLio.WinApi;
using System;
using System.Runtime.Versioning;

namespace JaldaNo
{
    [SupportedOSPlatform("windows")]
    public class SysCmdInterfaceControl
    {
        const string ClsName = "SysCmdInterfaceControl";

        readonly SysCmdLog _commandLineLog = new(true);

        SysCmdInterface _sysCmd;

        public bool EnsureStart(SysCmdApplication appToUse, OutputDelegate outputDelegate,
                                RaSystemInfo clientSystemInfo, ref RaUaErrorCode uaErrorCode
        )
        {
            // When a session already exists the method returns true and leaves uaErrorCode
            // untouched.
            if (_sysCmd != null)
            {
                return true;
            }

            // Any app processes still running must close first; if that fails the error is
            // CloseRunningInstances.
            if (!CommonRaOsObjects.RaApp.CloseAppProcesses(0, false))
            {
                uaErrorCode = RaUaErrorCode.CloseRunningInstances;
                return false;
            }

            if (appToUse == SysCmdApplication.PowerShell && !PowerShellApplication.CheckVersion())
            {
                uaErrorCode = RaUaErrorCode.PowerShellVersionError;
                return false;
            }

            // The log starts before the interface is built, so the first Execute is already
            // recorded.
            _commandLineLog.Start(clientSystemInfo, appToUse);
            _sysCmd = new SysCmdInterface(appToUse, outputDelegate);
            if (_sysCmd == null)
            {
                uaErrorCode = RaUaErrorCode.SysCmdConstructionError;
                return false;
            }

            if (!StartApplication())
            {
                uaErrorCode = RaUaErrorCode.AppStartFailed;
                return false;
            }

            return true;
        }

        public void Execute(string command)
        {
            if (_sysCmd == null)
            {
                return;
            }
            _sysCmd.Execute(command);
            _commandLineLog.OnCommand(command);
        }

        public void Break()
        {
            if (_sysCmd == null)
            {
                return;
            }

            _sysCmd.Break();
            // A break is recorded in the log as the literal text "Control-C".
            _commandLineLog.OnCommand("Control-C");
        }

        public void Exit()
        {
            if (_sysCmd != null)
            {
                _sysCmd.Exit();
                // The field is cleared before the processes are closed, so Execute and Break
                // become no-ops from here on.
                _sysCmd = null;

                CommonRaOsObjects.RaApp.CloseAppProcesses(0, false);
            }

            _commandLineLog?.Stop();
        }

        private bool StartApplication()
        {
            // Stays 0 if an exception is thrown, so both a zero result and a logged exception make
            // this return false.
            int startResult = 0;
            try
            {
                // The launch targets the active session, using its secure-desktop state and the
                // application kind chosen in EnsureStart.
                uint sessionId = WinApiProcesses.GetActiveSessionId(true, true);

                var appStarter = new AppStarter();
                startResult = appStarter.ConditionalStart(WinApiProcesses.IsSecureDesktopSession(sessionId), (int)sessionId, true,
                                                          _sysCmd.UsedSysCmdApplication
                );
                if (startResult == 0)
                {
                    Logger.Notice("StartApplication failed");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.StartApplication", ex);
            }

            return startResult > 0;
        }

        public void OnCommandLineUpdate(string text)
        {
            _commandLineLog.OnCommandLineUpdate(text);
        }
    }
}
