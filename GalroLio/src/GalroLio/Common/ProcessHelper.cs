using System;
using System.Diagnostics;

namespace GalroLio.Common
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Whether a process with this id exists and has not exited.
        /// </summary>
        public static bool IsRunning(this int processId)
        {
            if (processId <= 0) return false;
            try
            {
                using var process = Process.GetProcessById(processId);
                return !process.HasExited;
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
            {
                return false;
            }
        }
    }
}
