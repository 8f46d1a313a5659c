using System.Text;
using GalroLio.Common;
using GalroLio.WinApi;

namespace GalroLio.Wpf.Utils
{
    /// <summary>
    /// The clipboard's text between this machine and a connected peer: a local change goes out, the
    /// peer's arrives into the local clipboard, and the echo of what arrived doesn't go back.
    /// </summary>
    public static class ClipboardDataHelper
    {
        public const string TextFormat = "Text";

        private static readonly object Lock = new object();
        private static string _lastText;

        /// <summary>
        /// False when the clipboard holds no text or the text last exchanged.
        /// </summary>
        public static bool OnLocalClipboardChange(out RaClipboardData data)
        {
            data = null;
            if (!WinApiClipboard.GetText(out var text) || string.IsNullOrEmpty(text))
                return false;
            lock (Lock)
            {
                if (text == _lastText)
                    return false;
                _lastText = text;
            }
            data = new RaClipboardData { Format = TextFormat, Data = Encoding.UTF8.GetBytes(text) };
            return true;
        }

        public static void OnRemoteClipboardData(RaClipboardData data)
        {
            if (data?.Data == null || data.Format != TextFormat)
                return;
            var text = Encoding.UTF8.GetString(data.Data);
            lock (Lock)
            {
                _lastText = text;
            }
            TorbeRo.Shared.WpfHelper.InvokeMethod(() => WinApiClipboard.SetText(text));
        }
    }
}
