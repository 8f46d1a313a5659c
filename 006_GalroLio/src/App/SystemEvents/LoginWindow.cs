/*
 * Finds the console user's name with stat on /dev/console, and the process ID of that user's
 * loginwindow process by filtering ps output, both through /bin/bash.
 */
using System;
using System.Text.RegularExpressions;
using App.Interop;

namespace App.SystemEvents
{
    public class LoginWindow
    {
        private static readonly TerminalCommand Bash = new TerminalCommand("/bin/bash");
        
        private static Regex NumberPattern = new Regex("[0-9]+");
        
        public static string GetConsoleUserName() {
            // Only trailing newlines are trimmed from the command output.
            return Bash.Run(" -c \"stat -f %Su /dev/console\"", true, true).TrimEnd('\n');
        }
        
        /// <summary>
        /// Falls back to the console user when no name is given, and returns -1 when no name is
        /// available or no digits appear in the output. Otherwise the first run of digits anywhere
        /// in the filtered ps output is parsed as the result.
        /// </summary>
        public static int GetLoginWindowPid(string userName = null)
        {
            if (string.IsNullOrEmpty(userName)) {
                userName = GetConsoleUserName();
            }
            
            if (string.IsNullOrEmpty(userName)) {
                return -1;   
            }
            
            // Single quotes are escaped as '\'' so the name stays inside the single-quoted grep
            // pattern.
            var quotedUserName = userName.Replace("'", "'\\''");
            var match = NumberPattern.Match(Bash.Run(
                " -c \"ps aux | grep loginwindow | grep '" + quotedUserName + "'\"",
                true, true
            ));

            if (match.Success) {
                return int.Parse(match.Value);
            }

            return -1;
        }
    }
}
