// Stand-in for the remote-desktop engine's data processor in the session helper (screen capture and
// its codecs, cursor shapes, replay of the viewer's mouse and keyboard through SendInput/CGEvent),
// which is not in the tree and has no screen or input device to work on here. It keeps the state
// that the session control sets and logs the input it would replay; it captures nothing.
using GalroLio.Common;
using GalroLio.Common.Screen;
using GalroLio.Server;
using GalroLio.WinApi;

namespace GalroLio.Sd
{
    public class SdDataProcessor
    {
        private readonly ISdDataProcessorEventsHandler _handler;

        public bool Started { get; private set; }
        public bool DrawCursor { get; private set; }

        public SdDataProcessor(ISdDataProcessorEventsHandler handler)
        {
            _handler = handler;
        }

        public void Start(bool sendScreenData, bool evalScreenModifications, SdScreenConfigControl screenConfigControl, WindowInfoBase selectedWindow, IWinExtraScreenService extraScreenService)
        {
            DrawCursor = screenConfigControl.DrawCursor;
            Started = true;
            Logger.Notice($"SdDataProcessor.Start: monitors {string.Join(",", screenConfigControl.GetActiveMonitorIndexes())}, window {selectedWindow != null}");
        }

        public void Terminate() => Started = false;

        public void UpdateDrawCursor(bool drawCursor) => DrawCursor = drawCursor;

        public void ResetModifications() => Logger.Notice("SdDataProcessor.ResetModifications");

        public void OnMouseData(RaMouseData data) => Logger.Notice($"SdDataProcessor.OnMouseData({data.MonitorIndex}: {data.X},{data.Y} {data.Flags})");

        public void OnKeyboardData(RaKeyboardData data) => Logger.Notice($"SdDataProcessor.OnKeyboardData({data.VirtualKeyCode} {data.Flags})");

        public void PasteWindowsPassword(string password) => Logger.Notice("SdDataProcessor.PasteWindowsPassword");

        public void MouseEventDetected(SpecialIconId specialIconId) => Logger.Notice($"SdDataProcessor.MouseEventDetected({specialIconId})");
    }
}
