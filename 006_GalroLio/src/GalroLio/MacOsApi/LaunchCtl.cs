/*
 * Finds a launchd job's process ID by running launchctl list through bash and matching the label
 * column.
 */
using System;

namespace GalroLio.MacOsApi;

public class LaunchCtl
{
    public static int DaemonIsRunning(string daemonName)
    {
        var data = _terminalCommand.Run(" -c \"launchctl list\"", true, true);
        if (string.IsNullOrEmpty(data))
        {
            return 0;
        }

        var lines = data.Split('\n');
        foreach (var line in lines)
        {
            // Each line holds PID, status and label separated by tabs. The label must match
            // exactly. A non-numeric PID such as a dash, empty output or no match all return 0.
            var parts = line.TrimStart('\t', ' ').Split('\t');
            if ((parts.Length >= 3) && parts[2].Equals(daemonName))
            {
                if (!int.TryParse(parts[0], out var pid))
                {
                    return 0;
                }

                return pid;
            }
        }

        return 0;
    }

    #region Private section

    private static readonly TerminalCommand _terminalCommand = new("/bin/bash");

    #endregion
}
