using GalroLio.Common;
using Core;

namespace DataSending
{
    /// <summary>
    /// No-op monitor. It always reports not connected and unlocked, returns no screen, and ignores
    /// reset, black screen and shutdown.
    /// </summary>
    public class NullScreenHelper : VddController
    {
        public bool IsInputLocked => false;

        public bool IsConnected => false;

        public ScreenFrame FindScreen(int index)
        {
            return null;
        }

        public void Reset()
        {

        }

        public void SetBlackScreen(bool enabled)
        {

        }

        public void Shutdown()
        {

        }
    }
}
