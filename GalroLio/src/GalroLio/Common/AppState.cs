using System.Diagnostics;
using System.Linq;

namespace GalroLio.Common
{
    public class AppState
    {
        /// <summary>
        /// Whether the app (the console process) runs in the session.
        /// </summary>
        public static bool AppIsRunning(int sessionId)
        {
            var processes = Process.GetProcessesByName(RaConfigStatic.ConsoleProcessName);
            try
            {
                return processes.Any(process => process.SessionId == sessionId && !process.HasExited);
            }
            finally
            {
                foreach (var process in processes)
                    process.Dispose();
            }
        }
    }
}
