/*
 * Collects the installed .NET runtimes on Windows. It runs the dotnet runtime listing through
 * cmd.exe, sends the output to a temporary file, and reads that file line by line into Runtimes.
 * Any failure is logged and leaves the list empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GalroLio.CorpServices.Activation
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public class DotNetState
    {
        private const string ClsName = nameof(DotNetState);
        public readonly List<string> Runtimes;

        public DotNetState()
        {
            Runtimes = new List<string>();
            // GetTempFileName creates the file, so it exists even when the command fails. The
            // delete below runs in every case and ignores its own errors.
            string tempFilePath = Path.GetTempFileName();
            try
            {
                Process cmd = new Process();
                cmd.StartInfo.FileName = Path.Combine(Environment.SystemDirectory, "cmd.exe");
                cmd.StartInfo.Arguments = $"/c dotnet --list-runtimes > \"{tempFilePath}\"";
                var process = Process.Start(cmd.StartInfo);
                // Waiting for the process to exit means the redirected output is complete before
                // the file is read.
                process?.WaitForExit();
                if (File.Exists(tempFilePath))
                {
                    Runtimes = File.ReadLines(tempFilePath).ToList();
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error($"{ClsName}.Ctor", ex);
            }
            try
            {
                File.Delete(tempFilePath);
            }
            catch { } // ignore
        }
    }
}
