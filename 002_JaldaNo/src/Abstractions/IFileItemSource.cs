using System.Collections.Generic;
using System.Diagnostics;
using GalroLio.Common;

namespace Abstractions
{
    /// <summary>
    /// Supplies pending requests, disconnect mode, readiness and process lookup for transfers.
    /// </summary>
    public interface IFileItemSource
    {
        List<PendingRequest> GetItems(bool includeAll);

        PendingRequest GetItem(bool includeAll);

        UnattendedAccessDisconnect.Mode GetDisconnectMode();

        bool TryGetReady(out bool ready);

        int Connect(string target, out bool connected, out string error);

        Process FindProcess(int processId);

        bool Validate(bool strict);
    }
}
