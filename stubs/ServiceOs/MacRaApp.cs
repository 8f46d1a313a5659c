// Stand-in for the macOS launch-agent demand: launchd starts the UI agent when a file appears in
// its watch path. Here the file is written the same way; nothing watches it on this machine.
using System;
using System.IO;

namespace GalroLio.MacOsApi
{
    public static class MacRaApp
    {
        public static void IssueAgentWatchPathDemand(string watchPath)
        {
            Directory.CreateDirectory(watchPath);
            File.WriteAllText(Path.Combine(watchPath, "start"), DateTime.UtcNow.ToString("o"));
        }
    }

    /// <summary>
    /// Stand-in for the macOS UI agent's process files: finds the UI process by its process name
    /// (this machine has one console session, so sessionId selects nothing more).
    /// </summary>
    public class MacUiAppFiles
    {
        public static MacUiAppFiles Instance { get; } = new MacUiAppFiles();

        public int FindProcess(int sessionId)
        {
            var processes = System.Diagnostics.Process.GetProcessesByName(GalroLio.Common.RaConfigStatic.MacUiProcessName);
            var pid = processes.Length > 0 ? processes[0].Id : 0;
            foreach (var process in processes) process.Dispose();
            return pid;
        }
    }
}
