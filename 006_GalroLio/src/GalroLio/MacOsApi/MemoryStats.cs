using System;
using System.Text.RegularExpressions;

namespace GalroLio.MacOsApi
{
    public class MemoryStats
    {
        private static readonly TerminalCommand Terminal = new TerminalCommand("/bin/bash");
        private static Regex DigitsRegex = new Regex(@"[0-9]+"); // one or more digits

        /// <summary>
        /// Sums the first number on the vm_stat free, inactive and speculative lines. The result is
        /// a count of pages, not bytes.
        /// </summary>
        public static int FreePageCount()
        {
            int r = 0;
            // grep can match more than one line. Only the first run of digits in the combined
            // output is used.
            var match = DigitsRegex.Match(Terminal.Run(" -c \"vm_stat | grep free\"", true));
            if (match.Success)
            {
                // Parse throws on a value above int.MaxValue, and that exception propagates to the
                // caller.
                r = Int32.Parse(match.Value); // the number of free pages multiplied by host_page_size gives the number of free bytes
            }

            // add the inactive and speculative pages to the previous value for an estimate of how much memory is available for use.
            match = DigitsRegex.Match(Terminal.Run(" -c \"vm_stat | grep inactive\"", true));
            if (match.Success)
            {
                r += Int32.Parse(match.Value);
            }

            match = DigitsRegex.Match(Terminal.Run(" -c \"vm_stat | grep speculative\"", true));
            if (match.Success)
            {
                r += Int32.Parse(match.Value);
            }

            return r;
        }
    }
}
