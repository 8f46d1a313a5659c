using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using GalroLio.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalroLio.Common
{
    /// <summary>
    /// The product's settings, kept as JSON in a file under RaFolders.DataPath(). Idle loads the file
    /// and then follows it: when another process (the app) saves it, it is read again and Changed is
    /// raised with what changed. Save writes the file and raises Changed for changes made here.
    /// </summary>
    public class RaConfig
    {
        public delegate void ConfigChangedDelegate(RaConfigChanges changes);

        public static event ConfigChangedDelegate Changed;

        private static readonly object InstanceLock = new object();
        private static RaConfig _instance;

        private readonly object _fileLock = new object();
        private FileSystemWatcher _watcher;
        private bool _loaded;
        private RaConfigChangesControl _changesControl;
        private string _text; // the file's text as this process last wrote or read it

        public RaServerConfig ServerConfig { get; set; } = new RaServerConfig();
        public AppConfig AppConfig { get; set; } = new AppConfig();
        public AppFeaturesConfig AppFeaturesConfig { get; set; } = new AppFeaturesConfig();
        public ManagedSystemConfig ManagedSystemConfig { get; set; } = new ManagedSystemConfig();
        public LoggerConfig LoggerConfig { get; set; } = new LoggerConfig();
        public ClientConfig ClientConfig { get; set; } = new ClientConfig();
        public NetworkConfig NetworkConfig { get; set; } = new NetworkConfig();
        public PersonalizationConfig PersonalizationConfig { get; set; } = new PersonalizationConfig();
        public List<WindowConfig> WindowsSettings { get; set; } = new List<WindowConfig>();
        public AudioConfig AudioConfig { get; set; } = new AudioConfig();
        public VideoConfig VideoConfig { get; set; } = new VideoConfig();
        public FileTransferConfig FileTransferConfig { get; set; } = new FileTransferConfig();

        /// <summary>
        /// Connections in both directions at once (this computer controlled while it controls
        /// another); the managed functions open to every connection (for testing).
        /// </summary>
        public bool EnableTunnelConnections { get; set; }
        public bool DebugOpenManagedFunctions { get; set; }

        /// <summary>
        /// An empty name means the machine's own name.
        /// </summary>
        public string ComputerName { get; set; }

        public static RaConfig Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    return _instance ??= new RaConfig();
                }
            }
        }

        public static string FileFullName() => Path.Combine(RaFolders.DataPath(), "settings.json");

        /// <summary>
        /// The managed system is connected while the machine belongs to an active account and incoming
        /// connections are allowed.
        /// </summary>
        [JsonIgnore]
        public bool ManagedSystemConnectCondition => ManagedSystemConfig.IsActive && !ServerConfig.PreventIncomingConnection;

        public string GetComputerName() => string.IsNullOrEmpty(ComputerName) ? Environment.MachineName : ComputerName;

        public string GetUserEMail() => RaLicenseSettings.Instance.UserEmail;

        /// <summary>
        /// The options' password (SHA-256, Base64), set by a managed account's settings; empty: none.
        /// </summary>
        public string ConfigPasswordHash { get; set; }

        [JsonIgnore]
        public bool ConfigPasswordIsSet => !string.IsNullOrEmpty(ConfigPasswordHash);

        public bool VerifyConfigPassword(string password) =>
            ConfigPasswordIsSet && password != null &&
            ConfigPasswordHash == Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(password)));

        /// <summary>
        /// The main window goes to controlling another computer (a connection is about to start).
        /// </summary>
        public void EnableOutgoingConnections()
        {
            ServerConfig.MeetingMode = false;
            ServerConfig.ControlRemoteComputer = true;
        }

        /// <summary>
        /// This computer takes connections again (auto start, a reverted invitation); saved, so the
        /// service follows.
        /// </summary>
        public void EnableIncomingConnections()
        {
            ServerConfig.ControlRemoteComputer = false;
            if (!ServerConfig.PreventIncomingConnection)
                return;
            ServerConfig.PreventIncomingConnection = false;
            Save();
        }

        /// <summary>
        /// Writes the settings that can move to another computer to an XML file: all but this
        /// computer's id, its RSA key and its managed-system account.
        /// </summary>
        public bool ExportToMigrationFile(string file, out string message)
        {
            message = null;
            try
            {
                JObject settings;
                lock (_fileLock)
                    settings = JObject.FromObject(this);
                settings.Remove(nameof(ManagedSystemConfig));
                ((JObject)settings[nameof(ServerConfig)]).Remove(nameof(RaServerConfig.Id));
                ((JObject)settings[nameof(ServerConfig)]).Remove(nameof(RaServerConfig.RsaPrivateKey));
                JsonConvert.DeserializeXNode(settings.ToString(), MigrationRoot, true).Save(file);
                ExecuteMigrationProcessing(true, file);
                return true;
            }
            catch (Exception e)
            {
                AppLog.Instance.Error("RA_CONFIG", "RaConfig.ExportToMigrationFile", e);
                message = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Takes the settings of a file that ExportToMigrationFile wrote and saves them; Changed is
        /// raised with what changed.
        /// </summary>
        public bool ImportFromMigrationFile(string file, out string message)
        {
            message = null;
            try
            {
                ExecuteMigrationProcessing(false, file);
                var root = XDocument.Load(file).Root;
                if (root?.Name.LocalName != MigrationRoot)
                    throw new InvalidDataException("The file holds no settings");
                var changes = new RaConfigChangesControl();
                if (ImportFromJson(JsonConvert.SerializeXNode(root, Formatting.None, true)))
                    RaiseChanged(changes.GetChanges());
                return true;
            }
            catch (Exception e)
            {
                AppLog.Instance.Error("RA_CONFIG", "RaConfig.ImportFromMigrationFile", e);
                message = e.Message;
                return false;
            }
        }

        private const string MigrationRoot = "RaConfig";

        /// <summary>
        /// Runs when a file of settings (or of the address book) is written for another computer
        /// (export) or read from one; the log keeps which file moved.
        /// </summary>
        public static void ExecuteMigrationProcessing(bool export, string file)
        {
            AppLog.Instance.Notice("RA_CONFIG", $"Migration {(export ? "export to" : "import from")} {file}");
        }

        /// <summary>
        /// Loads the file once and starts following it.
        /// </summary>
        public void Idle()
        {
            lock (_fileLock)
            {
                if (_loaded)
                    return;
                _loaded = true;
                Load();
                _changesControl = new RaConfigChangesControl();
                Watch();
            }
        }

        /// <summary>
        /// Writes the file on the first start, so that the defaults and a new id are kept.
        /// </summary>
        public void SaveOnFirstStart()
        {
            if (!File.Exists(FileFullName()))
                Save();
        }

        public void Save()
        {
            RaConfigChanges changes;
            lock (_fileLock)
            {
                Write();
                changes = TakeChanges();
            }
            RaiseChanged(changes);
        }

        /// <summary>
        /// Merges the settings that the JSON holds into these and saves them. Returns whether any
        /// setting changed; Changed is not raised (the importer passes the changes on).
        /// </summary>
        public bool ImportFromJson(string json)
        {
            lock (_fileLock)
            {
                var before = JsonConvert.SerializeObject(this);
                var merged = JObject.Parse(before);
                merged.Merge(JObject.Parse(json), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                JsonConvert.PopulateObject(merged.ToString(), this, ReplaceSettings);
                if (JsonConvert.SerializeObject(this) == before)
                    return false;
                Write();
                _changesControl = new RaConfigChangesControl();
                return true;
            }
        }

        public static void Dispose()
        {
            lock (InstanceLock)
            {
                if (_instance == null)
                    return;
                _instance._watcher?.Dispose();
                _instance._watcher = null;
                _instance = null;
            }
        }

        private static readonly JsonSerializerSettings ReplaceSettings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        /// <summary>
        /// Reads the file; false (nothing read) when it holds the text this process last wrote or read.
        /// </summary>
        private bool Load()
        {
            try
            {
                var file = FileFullName();
                if (File.Exists(file))
                {
                    var text = File.ReadAllText(file);
                    if (text == _text)
                        return false;
                    JsonConvert.PopulateObject(_text = text, this, ReplaceSettings);
                }
            }
            catch (Exception e)
            {
                AppLog.Instance.Error("RA_CONFIG", "RaConfig.Load", e);
            }
            RaLoggerConfig.Apply();
            return true;
        }

        private void Write()
        {
            var file = FileFullName();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var temp = file + ".tmp";
            File.WriteAllText(temp, _text = JsonConvert.SerializeObject(this, Formatting.Indented));
            File.Move(temp, file, true);
        }

        private RaConfigChanges TakeChanges()
        {
            var changes = _changesControl?.GetChanges();
            _changesControl = new RaConfigChangesControl();
            return changes;
        }

        private static void RaiseChanged(RaConfigChanges changes)
        {
            if (changes != null && changes.Any)
                Changed?.Invoke(changes);
        }

        private void Watch()
        {
            var file = FileFullName();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            _watcher = new FileSystemWatcher(Path.GetDirectoryName(file), Path.GetFileName(file))
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size
            };
            _watcher.Changed += (s, e) => OnFileChanged();
            _watcher.Created += (s, e) => OnFileChanged();
            _watcher.Renamed += (s, e) => OnFileChanged();
            _watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Another process saved the file: it is read again. A save of this process is not read back,
        /// as that would replace the objects this process holds and undo its edits since.
        /// </summary>
        private void OnFileChanged()
        {
            RaConfigChanges changes;
            lock (_fileLock)
            {
                if (_watcher == null || !Load())
                    return;
                changes = TakeChanges();
            }
            RaiseChanged(changes);
        }
    }
}
