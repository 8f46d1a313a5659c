using System;
using System.Diagnostics;
using System.IO;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// Runs one fixed executable with a caller-supplied argument string. Output can optionally be
    /// captured through a temp file.
    /// </summary>
    public class TerminalCommand
    {
        private const string Tag = nameof(TerminalCommand);

        private readonly string _app;
        private readonly bool _isBash;
        private ProcessStartInfo _startInfo;

        public TerminalCommand(string app)
        {
            _app = app;
            _isBash = _app.Equals("/bin/bash", StringComparison.CurrentCultureIgnoreCase);
        }

        public string Run(string parameters, bool copyConsoleOutput, bool waitForFinish = true)
        {
            string nf = $"{Tag}.Run";
            string output = string.Empty;
            try
            {
                // The start info is created once and reused. Only Arguments changes between calls,
                // so concurrent Run calls on one instance would share it.
                _startInfo ??= new()
                {
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = _app
                };

                string fn = null;
                if (copyConsoleOutput)
                {
                    // open temp file
                    fn = Path.GetTempFileName();

                    // For bash, the redirect is placed inside the closing quote of the -c script,
                    // so it applies to the script's output. Example: -c "groups" becomes -c
                    // "groups >> '/tmp/x'". When the arguments do not end in a quote, nothing is
                    // redirected.
                    if (_isBash) // bash
                    {
                        if (parameters.EndsWith('\"'))
                        {
                            parameters = parameters.Substring(0, parameters.Length - 1) + " >> '" + fn + "'" + "\"";
                        }
                    }
                    else
                    {
                        parameters = parameters + " >> '" + fn + "'";
                    }
                }

                _startInfo.Arguments = parameters;

                using var oProcess = new Process();
                oProcess.StartInfo = _startInfo;
                oProcess.Start();
                if (oProcess.Id != 0)
                {
                    if (waitForFinish)
                    {
                        // With waitForFinish false, the temp file may be read before the process
                        // has written anything.
                        oProcess.WaitForExit();
                    }
                }
                else
                {
                    ExHelper.HandleError(nf, $"process start failed");
                }

                if (copyConsoleOutput)
                {
                    if (!File.Exists(fn))
                    {
                        ExHelper.HandleError(nf, $"temp file not found");
                    }
                    else
                    {
                        output = File.ReadAllText(fn);
                        // The temp file is deleted only when it exists. On an exception it is left
                        // behind.
                        File.Delete(fn);
                    }
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(nf, ex);
            }

            return output;
        }
    }
}
