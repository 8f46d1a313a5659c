using System.Collections.Generic;
using GalroLio.Common;

namespace Abstractions
{
    /// <summary>
    /// Parses client session requests and maps their outcomes to error codes.
    /// </summary>
    public interface ITransferParser
    {
        void ParseRequest(ClientSession session, out List<string> items, out int code, out bool handled);

        RaUaErrorCode ResolveErrorCode(bool first, bool second, string name, string value);

        bool IsConnected();

        void NotifyStatus(string message, bool success);
    }
}
