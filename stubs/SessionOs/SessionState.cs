// Stand-in for the session-state API that the session helper calls (Windows: WTSQuerySessionInformation
// for the lock state and the remote session, SystemParametersInfo for the screen saver; macOS:
// CGSessionCopyCurrentDictionary; keeping the display awake: SetThreadExecutionState, IOPMAssertion).
// Here: the lock hint of this process's login session from
// systemd-logind (loginctl), false where there is none; a session is remote when it came over SSH;
// there is no screen saver to stop and no display to keep awake.
using System;
using System.Diagnostics;
using System.ComponentModel;

namespace GalroLio.CommonHelpers
{
    public static partial class CommonOsObjects
    {
        public partial class SysStateObjects
        {
            public bool CurrentSessionIsLocked()
            {
                try
                {
                    using var process = Process.Start(new ProcessStartInfo("loginctl", "show-session self -p LockedHint --value")
                    {
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        UseShellExecute = false
                    });
                    var output = process.StandardOutput.ReadToEnd().Trim();
                    process.WaitForExit(5000);
                    return output == "yes";
                }
                catch (Win32Exception)
                {
                    return false;
                }
            }

            public bool CurrentSessionIsRemote() => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SSH_CONNECTION"));

            public void StopScreenSaver()
            {
            }

            public void PreventPowerSave()
            {
            }

            public void RestorePowerSave()
            {
            }
        }
    }
}
