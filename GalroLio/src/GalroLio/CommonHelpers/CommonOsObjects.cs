using System;
using GalroLio.Common;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace GalroLio.CommonHelpers
{
    /// <summary>
    /// The OS objects that every process of the product uses: named events, process marks, delays
    /// and system state.
    /// </summary>
    public static partial class CommonOsObjects
    {
        public static readonly SyncObjects Sync = new SyncObjects();
        public static readonly AppObjects App = new AppObjects();
        public static readonly KernelObjects Kernel = new KernelObjects();
        public static readonly SysStateObjects SysState = new SysStateObjects();
        public static readonly SysConfigObjects SysConfig = new SysConfigObjects();

        public static void Dispose()
        {
            App.Dispose();
        }

        /// <summary>
        /// Named events are files under the folder given to Config: an event is set while its file
        /// exists and the process that set it runs, so a crashed owner leaves no set event behind.
        /// </summary>
        public class SyncObjects
        {
            private string _path;

            public void Config(string path)
            {
                Directory.CreateDirectory(path);
                _path = path;
            }

            public ISyncEvent NewSyncEvent() => new FileSyncEvent(this);

            internal string EventFile(string name)
            {
                if (_path == null)
                    throw new InvalidOperationException("CommonOsObjects.Sync is not configured");
                return Path.Combine(_path, name + ".evt");
            }

            public bool IsSyncEventSet(string name)
            {
                try
                {
                    var file = EventFile(name);
                    return File.Exists(file) && int.TryParse(File.ReadAllText(file), out var pid) && pid.IsRunning();
                }
                catch (IOException)
                {
                    return false;
                }
            }

            public bool SyncEventWait(string name, int timeoutMs)
            {
                var watch = Stopwatch.StartNew();
                while (!IsSyncEventSet(name))
                {
                    if (watch.ElapsedMilliseconds >= timeoutMs)
                        return false;
                    Thread.Sleep(Math.Min(50, timeoutMs));
                }
                return true;
            }

        }

        private class FileSyncEvent : ISyncEvent
        {
            private readonly SyncObjects _sync;
            private string _file;

            public FileSyncEvent(SyncObjects sync)
            {
                _sync = sync;
            }

            public void Create(string name)
            {
                _file = _sync.EventFile(name);
                Reset();
            }

            public void Set() => File.WriteAllText(_file, Environment.ProcessId.ToString());

            public void Reset() => File.Delete(_file);

            public void Close()
            {
                if (_file != null)
                    Reset();
                _file = null;
            }
        }

        public class AppObjects
        {
            private string _markFile;

            public int CurrentSessionId => Process.GetCurrentProcess().SessionId;

            /// <summary>
            /// Leaves a mark file (process name.pid) in the run folder while this process runs.
            /// </summary>
            public void MarkDotNetProcessStart(string runPath)
            {
                Directory.CreateDirectory(runPath);
                _markFile = Path.Combine(runPath, $"{Process.GetCurrentProcess().ProcessName}.{Environment.ProcessId}");
                File.WriteAllText(_markFile, DateTime.UtcNow.ToString("O"));
            }

            internal void Dispose()
            {
                if (_markFile != null)
                    File.Delete(_markFile);
                _markFile = null;
            }
        }

        public class KernelObjects
        {
            public void ThreadSleep(int ms) => Thread.Sleep(ms);

            public Task DelayTask(int ms) => Task.Delay(ms);
        }

        public partial class SysStateObjects
        {
            public DateTime? GetBootTime() => DateTime.Now - TimeSpan.FromMilliseconds(Environment.TickCount64);

            /// <summary>
            /// On macOS a wake power event (MacOsApi.PowerManagement); elsewhere the OS's power API
            /// isn't called and the request is only logged.
            /// </summary>
            public void WakeupComputer(string reason)
            {
                Log.AppLog.Instance.Notice("RA_OS", $"WakeupComputer({reason})");
                if (OperatingSystem.IsMacOS())
                    MacOsApi.PowerManagement.WakeupComputer();
            }

            /// <summary>
            /// On macOS the directory service checks the password (MacOsApi.CredentialVerifier); the
            /// Windows logon API isn't called, so there no credentials are taken as valid.
            /// </summary>
            public bool ValidateUserCredentials(string userName, string password, bool withDomain) =>
                OperatingSystem.IsMacOS() && MacOsApi.CredentialVerifier.CheckCredentials(userName, password);

            /// <summary>
            /// A session is alive while its leading process runs (on macOS a session id is the pid of
            /// its loginwindow).
            /// </summary>
            public bool UserSessionIsAlive(int sessionId) => sessionId.IsRunning();
        }

        public class SysConfigObjects
        {
            /// <summary>
            /// Whether the OS logs a user on by itself at boot: Winlogon's AutoAdminLogon on Windows,
            /// loginwindow's autoLoginUser on macOS; never elsewhere.
            /// </summary>
            public bool AutoLogonMode
            {
                get
                {
                    if (OperatingSystem.IsWindows())
                    {
                        using var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon");
                        return key?.GetValue("AutoAdminLogon")?.ToString() == "1";
                    }
                    return OperatingSystem.IsMacOS() &&
                           !string.IsNullOrEmpty(new MacOsApi.PList("/Library/Preferences/com.apple.loginwindow.plist").GetString("autoLoginUser"));
                }
            }
        }
    }
}
