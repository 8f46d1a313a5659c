/*
 * An IBlackScreen that does nothing: it always reports disabled and not initialized, returns null
 * screen info, and ignores every call.
 */
using GalroLio.WinApi;

namespace GalroLio.Sd;

public class MacBlackScreen : IBlackScreen
{
    private bool IsSupported => false;

    public bool Enabled => false;

    public bool IsInitialized => false;

    public MagnifierCaptureWrapper.ScreenInfo GetScreenInfo(int deviceIndex)
    {
	    return null;
    }

    public void OnScreenSizeUpdate()
    {
    }

    public void SetEnabled(bool enabled)
    {
    }

    public void Terminate()
    {
    }
}
