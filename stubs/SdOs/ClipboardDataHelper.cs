// Stand-in for the session's clipboard (Windows: OpenClipboard/SetClipboardData with delayed
// rendering of remote files; macOS: NSPasteboard), which this machine has none of: the remote
// clipboard data is kept here as the session's clipboard content (Current).
using GalroLio.Common;

namespace GalroLio.Sd
{
    public static class ClipboardDataHelper
    {
        public static RaClipboardData Current { get; private set; }

        public static void OnRemoteClipboardData(RaClipboardData data)
        {
            Current = data;
            Logger.Notice($"ClipboardDataHelper.OnRemoteClipboardData({data.Format}, {data.Data?.Length ?? 0} bytes)");
        }
    }
}
