// Stand-in for the Windows console host that the remote command line runs in (cmd.exe or
// PowerShell behind a hidden console). Here the shell is /bin/sh (pwsh for PowerShell, when
// installed), with its output handed to the caller as it comes.
using System;
using System.Diagnostics;
using System.IO;
using GalroLio.Common;
using JaldaNo;

namespace GalroLio.WinApi
{
    public delegate void OutputDelegate(string output);

    public class SysCmdInterface
    {
        private readonly Process _process;

        public SysCmdApplication UsedSysCmdApplication { get; }

        public SysCmdInterface(SysCmdApplication application, OutputDelegate output)
        {
            UsedSysCmdApplication = application;
            var shell = application == SysCmdApplication.PowerShell ? "pwsh" : OperatingSystem.IsWindows() ? "cmd.exe" : "/bin/sh";
            _process = new Process
            {
                StartInfo = new ProcessStartInfo(shell)
                {
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                },
                EnableRaisingEvents = true
            };
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) output(e.Data + Environment.NewLine); };
            _process.ErrorDataReceived += (s, e) => { if (e.Data != null) output(e.Data + Environment.NewLine); };
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public void Execute(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
        }

        /// <summary>
        /// Control-C: stops the running command's processes, keeping the shell.
        /// </summary>
        public void Break()
        {
            if (OperatingSystem.IsWindows()) return;
            Process.Start("pkill", $"-INT -P {_process.Id}")?.WaitForExit(2000);
        }

        public void Exit()
        {
            try
            {
                _process.StandardInput.Close();
                if (!_process.WaitForExit(2000)) _process.Kill(true);
            }
            catch (Exception e) when (e is InvalidOperationException || e is IOException)
            {
            }
            _process.Dispose();
        }
    }

    /// <summary>
    /// Stand-in for the log of a remote command-line session: what was typed and shown, written to
    /// the service log.
    /// </summary>
    public class SysCmdLog
    {
        private readonly bool _enabled;
        private bool _started;

        public SysCmdLog(bool enabled)
        {
            _enabled = enabled;
        }

        public void Start(RaSystemInfo clientSystemInfo, SysCmdApplication application)
        {
            _started = _enabled;
            if (_started) Logger.Notice($"SysCmdLog: {application} session from {clientSystemInfo?.ComputerName}");
        }

        public void OnCommand(string command)
        {
            if (_started) Logger.Notice($"SysCmdLog: command {command}");
        }

        public void OnCommandLineUpdate(string text)
        {
            if (_started) Logger.Debug($"SysCmdLog: {text}");
        }

        public void Stop()
        {
            if (_started) Logger.Notice("SysCmdLog: session ended");
            _started = false;
        }
    }

    /// <summary>
    /// Stand-in for the PowerShell version check: PowerShell is usable when pwsh runs.
    /// </summary>
    public static class PowerShellApplication
    {
        public static bool CheckVersion()
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo("pwsh", "-NoProfile -Command exit") { UseShellExecute = false });
                return process != null && process.WaitForExit(10000) && process.ExitCode == 0;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                return false;
            }
        }
    }
}
