using System;
using System.Collections.Generic;
using System.Linq;

namespace GalroLio.MacOsApi
{
    public class UserGroups
    {
        private static readonly TerminalCommand Terminal = new TerminalCommand("/bin/bash");

        public static bool ContainsGroup(string groupName)
        {
            // The match is exact and case-sensitive against the names printed by the groups
            // command.
            return GetGroups().Contains(groupName);
        }

        public static List<string> GetGroups()
        {
            // If the command fails, the output is empty and the result is a list holding one empty
            // string.
            return Terminal.Run(" -c \"groups\"", true).Trim().Split(" ").ToList();
        }
    }
}
