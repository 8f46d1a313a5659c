using System;
using System.Diagnostics;
using System.IO;
using GalroLio.Log;

namespace GalroLio.Common
{
    /// <summary>
    /// Logging settings: the level and the log folder.
    /// </summary>
    public class LoggerConfig
    {
        public LoggingLevel LoggingLevel { get; set; } = LoggingLevel.Info;

        /// <summary>
        /// An empty folder means "logs" under RaFolders.DataPath().
        /// </summary>
        public string LogFolder { get; set; }

        public string LogPath() => string.IsNullOrEmpty(LogFolder) ? Path.Combine(RaFolders.DataPath(), "logs") : LogFolder;

        public string DirectWebRtcConnectionsFullLogFileName(bool clientContext) =>
            Path.Combine(LogPath(), clientContext ? "webrtc-client.log" : "webrtc-server.log");
    }

    /// <summary>
    /// Sets AppLog up on the folder and level that the settings name, and again when the settings
    /// are loaded.
    /// </summary>
    public static class RaLoggerConfig
    {
        private static string _fileName;

        public static void InitAppLog(bool serviceContext = true)
        {
            _fileName = (serviceContext ? "service" : Process.GetCurrentProcess().ProcessName) + ".log";
            Apply();
        }

        internal static void Apply()
        {
            if (_fileName == null)
                return;
            var config = RaConfig.Instance.LoggerConfig;
            var folder = config.LogPath();
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, _fileName);
            if (AppLog.Instance.FileFullName != file)
                AppLog.Instance.Init(file, null);
            AppLog.Instance.LoggingLevel = config.LoggingLevel;
        }
    }
}
