/*
 * Actions an outgoing connection control asks its handler for: connecting, joining a meeting by
 * id, and getting the modal controls and owner window.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public interface IOutConnectionControlEventsHandler
    {
        void Connect();
        void ConnectToMeeting(string meetingId);
        IModalControls GetModalControls();
        Window GetOwnerWindow();
    }
}
