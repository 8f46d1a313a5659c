/*
 * Queries and actions a remote desktop window offers to its own view models. They cover its
 * outgoing connection, a count of other connections, its events handler, owner window and title
 * base, stretch and control state, its monitor list, and toggling the screen resolution or a
 * monitor window.
 */
using System.Collections.ObjectModel;
using System.Windows;
using GalroLio.Client;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public interface IRemoteDesktopWindowInternal
    {
        OutgoingConnection GetOutgoingConnection();
        int GetAlienConnectionsCount();
        IDisplayEventsHandler GetEventsHandler();
        Window GetOwnerWindow();
        bool GetImageStretched();
        bool GetIsControlEnabled();
        void ToggleScreenResolution(object? parameter);
        string GetTitleBase();
        void ToggleMonitorWindow(int callerMonitorIndex);
        ObservableCollection<MonitorParameters> GetMonitors();
    }
}
