/*
 * Finds the user who owns the macOS console, and the process ID of that user's loginwindow
 * process, by running shell commands through bash and parsing their text output.
 */
using System;
using System.Text.RegularExpressions;
using GalroLio.Log;


namespace GalroLio.MacOsApi
{
    public class ConsoleUser
    {
        private static readonly TerminalCommand _terminalCommand = new TerminalCommand( "/bin/bash" );

#pragma warning disable SYSLIB1045
        /// <summary>
        /// Matches the first run of digits after the first whitespace-separated column of a line,
        /// such as 123 in "alice 123 0.0 ...", which in ps aux output is the PID column.
        /// </summary>
        private static Regex _regexNum = new Regex( @"(?<=^\S+\s+)[0-9]+", RegexOptions.Multiline );
        private static readonly Regex _regexUserName = new Regex( @"^[A-Za-z0-9._-]+$" );
#pragma warning restore SYSLIB1045

        public static string GetName()
        {
            var userName = _terminalCommand.Run( " -c \"stat -f %Su /dev/console\"", true, true ).TrimEnd( '\n' );
            return userName;
        }

        public static int GetLoginWindowPid(string userName = null)
        {
            if (string.IsNullOrEmpty( userName ))
            {
                userName = GetName();
            }

            if (string.IsNullOrEmpty( userName ))
            {
                return -1;
            }

            // Only letters, digits, dot, underscore and hyphen pass, because the name is placed
            // inside single quotes on a shell command line.
            if (!_regexUserName.IsMatch( userName ))
            {
                return -1;
            }

            var output = _terminalCommand.Run( " -c \"ps aux | grep loginwindow | grep '" + userName + "'\"", true, true );

            // The PID column is the first number after the user name column at the start of the
            // ps aux line.
            var match = _regexNum.Match( output );
            // Returns -1 when no line matched. When several lines match, the first one wins.
            if (match.Success)
            {
                return int.Parse( match.Value );
            }

            return -1;
        }
    }
}
