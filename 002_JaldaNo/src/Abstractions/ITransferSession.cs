using System.Threading.Tasks;

namespace Abstractions
{
    /// <summary>
    /// A transfer session that reports progress through a StatusHandler.
    /// </summary>
    public interface ITransferSession
    {
        Task StartSessionAsync(string sessionId, string target, StatusHandler onStatus, bool force);

        Task StopSessionAsync();

        bool TryGetEndpoint(out string endpoint);

        void Close();
    }
}
