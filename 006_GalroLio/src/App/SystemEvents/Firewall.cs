/*
 * Registers or removes an application path with the macOS application firewall by running
 * socketfilterfw. Adding runs an --add call, then an --unblockapp call, and returns both outputs
 * joined by a newline.
 */
using System;
using App.Interop;

namespace App.SystemEvents
{
    public class Firewall
    {
        private static readonly TerminalCommand SocketFilter = new TerminalCommand("/usr/libexec/ApplicationFirewall/socketfilterfw");
        
        public static string AddApplication(string path)
        {
            // Double quotes in the path are backslash-escaped so it stays one quoted argument; a
            // null path gives an empty quoted argument.
            var quotedPath = path?.Replace("\"", "\\\"");
            var block = SocketFilter.Run("--add \"" + quotedPath + "\"", true, true);
            var allow = SocketFilter.Run("--unblockapp \"" + quotedPath + "\"", true, true);
            return block + "\n" + allow;
        }

        public static string RemoveApplication(string path)
        {
            var quotedPath = path?.Replace("\"", "\\\"");
            return SocketFilter.Run("--remove \"" + quotedPath + "\"", true, true);
        }
    }
}
