using GalroLio.Common;
using GalroLio.FileTransfer;

namespace GalroLio.Wpf
{
    /// <summary>
    /// The viewer session that owns a FileTransferUiClient: the remote computer and its version, the
    /// session's control state, and the send requests to the other side. A session serves one client, so
    /// the client id may be left out.
    /// </summary>
    [System.Reflection.Obfuscation]
    public interface IFileTransferUiClientEventsHandler : IFileTransferUiEventsHandlerBase
    {
        bool IsControlEnabled { get; }
        bool IsManagedConnection(string clientId = null);
        RaVersionInfo GetRemoteVersion(string clientId);
        string GetRemoteComputerId(string clientId = null);
        string GetRemoteComputerName(string clientId = null);
        void SendFileTransferSendRequest(FileSystemItemsRequest request);
        void SendFileTransferSendRequestError(string error);
    }
}
