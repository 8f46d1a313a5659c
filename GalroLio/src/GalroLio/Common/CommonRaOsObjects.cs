using System;
using System.Diagnostics;
using System.Linq;

namespace GalroLio.Common
{
    /// <summary>
    /// The product's own processes and service as OS objects.
    /// </summary>
    public static partial class CommonRaOsObjects
    {
        public static readonly RaAppObjects RaApp = new RaAppObjects();

        public class RaAppObjects
        {
            private static string AppProcessName => OperatingSystem.IsMacOS() ? RaConfigStatic.MacUiProcessName : RaConfigStatic.ConsoleProcessName;

            /// <summary>
            /// The app's processes in the session; 0 means every session.
            /// </summary>
            private static Process[] AppProcesses(int sessionId) =>
                Process.GetProcessesByName(AppProcessName)
                    .Where(process => sessionId == 0 || process.SessionId == sessionId)
                    .ToArray();

            /// <summary>
            /// The id of a running app process in the session (0: any session); 0 when there is none.
            /// </summary>
            public int FindAppProcess(int sessionId = 0) => AppProcesses(sessionId).Select(process => process.Id).FirstOrDefault();

            /// <summary>
            /// Closes the app's processes in the session (0: every session): killed at once when force,
            /// otherwise asked to close and killed after 5 s. Returns whether all have ended.
            /// </summary>
            public bool CloseAppProcesses(int sessionId = 0, bool force = true)
            {
                var result = true;
                foreach (var process in AppProcesses(sessionId))
                {
                    try
                    {
                        if (force || !process.CloseMainWindow() || !process.WaitForExit(5000))
                            process.Kill(true);
                        result &= process.WaitForExit(5000);
                    }
                    catch (Exception e) when (e is InvalidOperationException || e is System.ComponentModel.Win32Exception)
                    {
                        result &= process.HasExited;
                    }
                    finally
                    {
                        process.Dispose();
                    }
                }
                return result;
            }

            /// <summary>
            /// Asks the Windows service manager to stop the product's service.
            /// </summary>
            public void StopWindowsService()
            {
                if (!OperatingSystem.IsWindows())
                    return;
                using var process = Process.Start(new ProcessStartInfo("sc.exe", $"stop \"{RaConfigStatic.ServiceName}\"")
                {
                    CreateNoWindow = true,
                    UseShellExecute = false
                });
                process?.WaitForExit(30000);
            }
        }
    }
}
