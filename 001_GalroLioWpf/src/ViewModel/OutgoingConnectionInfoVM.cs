using System.Reflection;
using GalroLio.Client;
using GalroLio.Wpf.Properties;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The viewer's connection info: the remote computer, its version, the session state, and the WebRTC
    /// statistics when the session has them.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class OutgoingConnectionInfoVM : DialogWindowVM
    {
        public OutgoingConnectionInfoVM(OutgoingConnection connection, string webRtcConnectionStatistics)
        {
            Title = Resources.mnuShowConnectionInfo;
            ComputerName = connection.DisplayComputerName();
            ServerId = connection.ServerIdentity.Credentials.Id;
            Version = connection.ServerIdentity.VersionInfo?.Application;
            State = connection.State.ToString();
            WebRtcConnectionStatistics = webRtcConnectionStatistics;
        }

        public string ComputerName { get; }
        public string ServerId { get; }
        public string Version { get; }
        public string State { get; }
        public string WebRtcConnectionStatistics { get; }
    }
}
