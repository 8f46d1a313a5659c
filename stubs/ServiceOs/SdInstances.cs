// Stand-ins for the per-OS registries of the session screen helpers ("Sd" agents): on Windows the
// helper processes in the user sessions, on macOS the launchd agents started on demand through
// their watch path. Here both look at the helpers that announce themselves in SdFiles and at this
// machine's processes.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GalroLio.Common;
using GalroLio.Common.Sd;
using GalroLio.MacOsApi;

namespace GalroLio.Server
{
    public static class WinSdInstances
    {
        public static bool AgentIsRunning(int sessionId)
        {
            var processes = Process.GetProcessesByName(RaConfigStatic.SdConsoleProcessName);
            var running = processes.Any(process => process.SessionId == sessionId);
            foreach (var process in processes) process.Dispose();
            return running;
        }
    }

    public static class MacSdInstances
    {
        public static bool AgentIsRunning(int sessionId) =>
            SdFiles.Instance.GetSessionsData().Any(item => item.SessionId == sessionId);

        /// <summary>
        /// Asks launchd (through the agents' watch path) to start the helpers when a logged-on user's
        /// session has none, with wait; sdAgents are the helpers that run.
        /// </summary>
        public static void ConditionalDemandSessionSdAgents(bool wait, out List<SdFiles.MacData> sdAgents)
        {
            var running = sdAgents = SdFiles.Instance.GetSessionsData();
            if (UserSessions.EnumSessions().All(session => running.Any(agent => agent.SessionId == (int)session.Pid))) return;
            MacRaApp.IssueAgentWatchPathDemand(RaFolders.SdPath());
            for (var i = 0; wait && i < 20 && sdAgents.Count < UserSessions.EnumSessions().Count; i++)
            {
                System.Threading.Thread.Sleep(250);
                sdAgents = SdFiles.Instance.GetSessionsData();
            }
        }
    }
}
