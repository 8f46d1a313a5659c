using System;

namespace GalroLio.Common
{
    /// <summary>
    /// The shell that a remote command-line connection runs.
    /// </summary>
    public enum SysCmdApplication : short
    {
        SysCmdNone = 0,
        Default = 1,
        PowerShell = 2
    }

    public static class SysCmdApplicationInfo
    {
        /// <summary>
        /// The argument that tells the started app which shell the command-line connection uses.
        /// </summary>
        public static string GetCommandLineArg(SysCmdApplication application) =>
            application == SysCmdApplication.SysCmdNone ? string.Empty : "cmd:" + application.ToString().ToLowerInvariant();

        public static string GetDsc(SysCmdApplication application) => application switch
        {
            SysCmdApplication.Default => "Command prompt",
            SysCmdApplication.PowerShell => "PowerShell",
            _ => string.Empty
        };
    }

    /// <summary>
    /// Whether a connection is a remote command line, and with which shell.
    /// </summary>
    [Serializable]
    public class CommandLineMode
    {
        public bool IsSet;
        public SysCmdApplication SysCmdApplication;
    }
}
