using App.Interop;

namespace App.SystemEvents;

/// <summary>
/// Methods related to processes
/// </summary>
public class LaunchAgentPid
{
    /// <summary>
    /// Returns the PID of a process by its launchd label
    /// </summary>
    /// <param name="name">Process name</param>
    /// <returns>PID if found or else 0</returns>
    public static int GetServicePid(string name)
    {
        // Runs launchctl through bash; an empty or failed result means no pid is known and yields
        // 0.
        string d = Shell.Run(" -c \"launchctl list\"", true, true);
        if (string.IsNullOrEmpty(d))
        {
            return 0;
        }
        string[] array = d.Split('\n');
        foreach (string text in array)
        {
            // Each launchctl line is PID, status and label separated by tabs; a label match needs
            // at least three fields.
            string[] array2 = text.TrimStart('\t', ' ').Split('\t');
            if (array2.Length >= 3 && array2[2].Equals(name))
            {
                // A non-numeric PID column means the service is loaded but not running, so 0 is
                // returned.
                if (!int.TryParse(array2[0], out var result))
                {
                    return 0;
                }
                return result;
            }
        }
        return 0;
    }

    private static readonly TerminalCommand Shell = new TerminalCommand("/bin/bash");
}
