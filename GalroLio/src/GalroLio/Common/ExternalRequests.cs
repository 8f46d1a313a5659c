using System;
using System.IO;
using System.Threading;

namespace GalroLio.Common
{
    public enum ExternalRequestType
    {
        ServiceStarted,
        UaRegistrationSuccess,
        MsHealthBreachState,
        Update,
        Exit,
        Restart,
        Restore,
        PlayVideoFile,
        StartWithSpecifiedServer
    }

    /// <summary>
    /// Requests from one process of the product to the app: a request is a file in the requests
    /// folder named by the target process (or "all") and the request type, which the app picks up.
    /// </summary>
    public class ExternalRequests : IDisposable
    {
        private const int PollMs = 1000;

        private readonly bool _isApp;
        private Timer _pollTimer;
        private Timer _inactivityTimer;
        private bool _inactivityControlEnabled = true;
        private DateTime _since;

        public event Action<bool> OnExitRequest;
        public event EventHandler OnRestoreRequest;
        public event Action<string> OnPlayVideoFileRequest;
        public event Action<string[]> OnStartWithSpecifiedServerRequest;
        public event EventHandler OnUpdateRequest;
        public event EventHandler OnGoAutoStartRequest;
        public event EventHandler OnCheckMsAuthRequest;
        public event EventHandler OnServiceStartedNotification;

        /// <summary>
        /// isApp: this process reads the requests meant for it and for every app.
        /// </summary>
        public ExternalRequests(bool isApp)
        {
            _isApp = isApp;
        }

        public static string RequestsPath() => Path.Combine(RaFolders.RunPath(), "requests");

        /// <summary>
        /// To every app process.
        /// </summary>
        public static void Generate(ExternalRequestType type) => Write("all", type, null);

        public static void Generate(int processId, ExternalRequestType type, string data = null) => Write(processId.ToString(), type, data);

        public static void GenerateUpdateRequest(int processId) => Generate(processId, ExternalRequestType.Update);

        private static void Write(string target, ExternalRequestType type, string data)
        {
            try
            {
                var path = RequestsPath();
                Directory.CreateDirectory(path);
                File.WriteAllText(Path.Combine(path, $"{target}.{type}.{Guid.NewGuid():N}"), data ?? DateTime.UtcNow.ToString("O"));
            }
            catch (Exception e)
            {
                Log.AppLog.Instance.Error("RA_REQ", $"ExternalRequests.Generate({target}, {type})", e);
            }
        }

        /// <summary>
        /// Starts reading the requests (those made before are dropped unread).
        /// </summary>
        public void Start()
        {
            if (!_isApp)
                return;
            _since = DateTime.UtcNow;
            _pollTimer = new Timer(_ => Poll(), null, 0, PollMs);
            InitInactivityControl();
        }

        /// <summary>
        /// A request for this process is taken once (its file removed); one for all apps is taken by
        /// each app in the poll after it was made, and removed after a minute.
        /// </summary>
        private void Poll()
        {
            var now = DateTime.UtcNow;
            string[] files;
            try
            {
                files = Directory.Exists(RequestsPath()) ? Directory.GetFiles(RequestsPath()) : Array.Empty<string>();
            }
            catch (IOException)
            {
                return;
            }
            foreach (var file in files)
            {
                var parts = Path.GetFileName(file).Split('.');
                var forAll = parts[0] == "all";
                if (parts.Length != 3 || (!forAll && parts[0] != Environment.ProcessId.ToString()) ||
                    !Enum.TryParse(parts[1], out ExternalRequestType type))
                    continue;
                string data;
                try
                {
                    var written = File.GetLastWriteTimeUtc(file);
                    if (forAll && written < now.AddMinutes(-1))
                        File.Delete(file);
                    if (forAll && (written < _since || written >= now))
                        continue;
                    data = File.ReadAllText(file);
                    if (!forAll)
                        File.Delete(file);
                }
                catch (IOException)
                {
                    continue;
                }
                Raise(type, data);
            }
            _since = now;
        }

        private void Raise(ExternalRequestType type, string data)
        {
            switch (type)
            {
                case ExternalRequestType.ServiceStarted: OnServiceStartedNotification?.Invoke(this, EventArgs.Empty); break;
                case ExternalRequestType.UaRegistrationSuccess: OnGoAutoStartRequest?.Invoke(this, EventArgs.Empty); break;
                case ExternalRequestType.MsHealthBreachState: OnCheckMsAuthRequest?.Invoke(this, EventArgs.Empty); break;
                case ExternalRequestType.Update: OnUpdateRequest?.Invoke(this, EventArgs.Empty); break;
                case ExternalRequestType.Exit: OnExitRequest?.Invoke(false); break;
                case ExternalRequestType.Restart: OnExitRequest?.Invoke(true); break;
                case ExternalRequestType.Restore: OnRestoreRequest?.Invoke(this, EventArgs.Empty); break;
                case ExternalRequestType.PlayVideoFile: OnPlayVideoFileRequest?.Invoke(data); break;
                case ExternalRequestType.StartWithSpecifiedServer: OnStartWithSpecifiedServerRequest?.Invoke(data.Split('\n')); break;
            }
        }

        /// <summary>
        /// A quick-support app exits when it has stayed without connections for the inactivity time
        /// of the settings (DisconnectIfInactiveConfig).
        /// </summary>
        public void InitInactivityControl()
        {
            _inactivityTimer?.Dispose();
            _inactivityTimer = null;
            var config = RaConfig.Instance.ServerConfig.DisconnectIfInactiveConfig;
            if (!GalroLioConfig.IsQuickSupport || !config.Enabled)
                return;
            _inactivityTimer = new Timer(_ =>
            {
                if (_inactivityControlEnabled)
                    OnExitRequest?.Invoke(false);
            }, null, TimeSpan.FromMinutes(config.Minutes), Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// False while there are connections: the inactivity time runs only without them.
        /// </summary>
        public bool InactivityControlEnabled
        {
            get => _inactivityControlEnabled;
            set
            {
                if (value && !_inactivityControlEnabled)
                    InitInactivityControl();
                _inactivityControlEnabled = value;
            }
        }

        public void Dispose()
        {
            _pollTimer?.Dispose();
            _inactivityTimer?.Dispose();
        }
    }
}
