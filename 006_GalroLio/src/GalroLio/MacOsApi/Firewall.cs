/*
 * Registers or removes an application with the macOS application firewall by running
 * socketfilterfw on the given path through one shared TerminalCommand.
 */
#region


#endregion

namespace GalroLio.MacOsApi;

public class Firewall
{
    public static string AddApplication(string path)
    {
        var addOutput = _terminalCommand.Run("--add \"" + path + "\"", true, true);
        var unblockOutput = _terminalCommand.Run("--unblockapp \"" + path + "\"", true, true);
        // Both command outputs are returned, one per line, so a failure in either step stays
        // visible.
        return addOutput + "\n" + unblockOutput;
    }

    public static string RemoveApplication(string path)
    {
        return _terminalCommand.Run("--remove \"" + path + "\"", true, true);
    }

    #region Private section

    private static readonly TerminalCommand _terminalCommand =
        new("/usr/libexec/ApplicationFirewall/socketfilterfw");

    #endregion
}
