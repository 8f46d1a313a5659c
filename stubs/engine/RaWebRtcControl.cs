// Stand-in for the engine's WebRTC transport (direct connections between the sides), which the first
// commit doesn't hold and no package here provides. It keeps the log file name and level the service
// sets and does no transport.
using GalroLio.Log;

namespace GalroLio.Common.WebRtc
{
    public class RaWebRtcControl
    {
        public static RaWebRtcControl Instance { get; } = new RaWebRtcControl();

        public string LogFileName { get; set; }
        public LoggingLevel LoggingLevel { get; private set; }

        public void SetLoggingLevel() => LoggingLevel = RaConfig.Instance.LoggerConfig.LoggingLevel;

        public void RestartLogging() => SetLoggingLevel();

        public void Terminate()
        {
        }
    }
}
