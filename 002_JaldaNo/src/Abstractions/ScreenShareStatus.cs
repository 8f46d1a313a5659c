using GalroLio.Common;

using a;

namespace Abstractions;

/// <summary>
/// Shows whether the screen is being shared
/// </summary>
public class ScreenShareStatus
{
    private readonly AppStateStore store = new AppStateStore();

    private readonly string sharedTitle = 
        $"{RaConfigStatic.MacUiProcessName}: screen is shared";

    private string previousTitle = "";

    /// <summary>
    /// A title left in the shared state by an earlier run is reset on start.
    /// </summary>
    public ScreenShareStatus()
    {
        var processName = store.a();
        if (string.IsNullOrEmpty(processName))
        {
            return;
        }

        if (IsSharedTitle(processName))
        {
            store.A();
        }
    }

    /// <summary>
    /// Sets the screen sharing indication
    /// </summary>
    public void SetScreenSharing(bool shared, string clientId = null)
    {
        var processName = store.a();

        if (shared)
        {
            // Keeps the pre-sharing title only once, so repeated calls do not store the shared
            // title as the one to restore.
            if (!IsSharedTitle(processName))
            {
                previousTitle = processName;
            }

            var windowInfo = sharedTitle;
            if (string.IsNullOrEmpty(clientId))
            {
                store.A(windowInfo);
            }
            else
            {
                windowInfo += $" to {clientId}";
                store.A(windowInfo);
            }
        }
        else
        {
            // Restores only if the shared title is still shown; a title changed by someone else is
            // kept.
            if (!string.IsNullOrEmpty(processName)
                && IsSharedTitle(processName))
            {
                store.A(previousTitle);
            }

            previousTitle = "";
        }
    }

    private bool IsSharedTitle(string processName)
        => processName != null && processName.StartsWith(RaConfigStatic.MacUiProcessName);
}
