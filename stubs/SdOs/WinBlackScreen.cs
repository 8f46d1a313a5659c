// Stand-in for the Windows black screen (a full-screen window over every monitor that the
// magnifier API keeps out of the capture) and its watchdog service, Windows-only: SdOsObjects takes
// it only on Windows. It keeps the enabled state asked of it and blanks nothing.
using System;
using GalroLio.Sd;

namespace GalroLio.WinApi
{
    public static class MagnifierCaptureWrapper
    {
        /// <summary>
        /// A monitor's place as the magnifier sees it.
        /// </summary>
        public class ScreenInfo
        {
            public int DeviceIndex;
            public System.Drawing.Rectangle Rect;
        }
    }

    /// <summary>
    /// Watches the black screen during a session and reports a monitor it failed on.
    /// </summary>
    public interface IWinExtraScreenService
    {
    }

    public class WinBlackScreen : IBlackScreen
    {
        public bool Enabled { get; private set; }

        public bool IsInitialized => true;

        public MagnifierCaptureWrapper.ScreenInfo GetScreenInfo(int deviceIndex) => null;

        public void OnScreenSizeUpdate()
        {
        }

        public void SetEnabled(bool enabled) => Enabled = enabled;

        public void Terminate() => Enabled = false;
    }

    public class WinBlackScreenService : IWinExtraScreenService
    {
        private readonly WinBlackScreen _blackScreen;

        public Action<int> OnBlackScreenIssue;

        public WinBlackScreenService(WinBlackScreen blackScreen)
        {
            _blackScreen = blackScreen;
        }
    }
}
