using GalroLio.Common;

using B;
using e;
using g;
using G;

namespace Abstractions;

/// <summary>
/// Starts the application on macOS once the UI agent is available
/// </summary>
public class MacAppLauncher
{
    private const string Name = "MacAppStarter";

    private const int WaitTimeoutSeconds = 60;

    /// <summary>
    /// Waits for the UI agent when required conditions are satisfied
    /// </summary>
    public static int TryStart(string command, bool unattendedJoin, int sessionId)
    {
        if (unattendedJoin)
        {
            Log.Notice($"{Name}.Start({command}, {unattendedJoin}) cancelled, r1");
            return 0;
        }

        // Only commands containing "auto" wait for the agent; a join or any other command returns
        // 0 with no process.
        if (!command.Contains("auto"))
        {
            Log.Notice($"{Name}.Start({command}, {unattendedJoin}) cancelled, r2");
            return 0;
        }

        SystemPolicy.a(SystemEnvironment.E());

        return WaitForUiAgent(sessionId);
    }

    /// <summary>
    /// Wait for Mac Ui Agent
    /// </summary>
    private static int WaitForUiAgent(int sessionId)
    {
        const string info = $"{Name}.WaitForUiAgent";

        Log.Info(info);
    
        var processId = 0;
        var timeWatch = new System.Diagnostics.Stopwatch();
    
        timeWatch.Start();
    
        // Polls every 250 ms until the agent reports a positive process id or about 60 s pass; 0
        // means none was found.
        while (true)
        {
            processId = UiAgentClient.A().A(sessionId);
            
            if (processId > 0)
            {
                break;
            }
            if (timeWatch.ElapsedMilliseconds <= 60000)
            {
                TaskDelayer.A(250);
                continue;
            }
            Log.Warning(info + ": timeout exceeded");
            break;
        }
    
        timeWatch.Stop();
    
        return processId;
    }
}
