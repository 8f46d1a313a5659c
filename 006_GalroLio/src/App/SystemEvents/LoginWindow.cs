using System;
using System.Text.RegularExpressions;
using App.Interop;

namespace App.SystemEvents
{
    public class LoginWindow
    {
        private static readonly TerminalCommand Bash = new TerminalCommand("/bin/bash");
        
        private static Regex NumberPattern = new Regex("^\\s*\\S+\\s+([0-9]+)", RegexOptions.Multiline);
        
        /// <summary>
        /// Returns the owner of /dev/console, minus the newline the command prints.
        /// </summary>
        public static string GetConsoleUserName() {
            return Bash.Run(" -c \"stat -f %Su /dev/console\"", true, true).TrimEnd('\n');
        }
        
        public static int GetLoginWindowPid(string userName = null)
        {
            if (string.IsNullOrEmpty(userName)) {
                userName = GetConsoleUserName();
            }
            
            if (string.IsNullOrEmpty(userName)) {
                return -1;   
            }
            
            // Each single quote is closed, escaped and reopened, so the name stays one shell
            // literal.
            var quotedUserName = userName.Replace("'", "'\\''");
            var match = NumberPattern.Match(Bash.Run(
                " -c \"ps aux | grep loginwindow | grep '" + quotedUserName + "'\"",
                true, true
            ));

            // The second column of the first ps output line is taken as the PID. The result is -1 when
            // nothing matches or there is no console user.
            if (match.Success) {
                return int.Parse(match.Groups[1].Value);
            }

            return -1;
        }
    }
}
