// Stand-in for the input API of the session (Windows: keyboard layouts through LoadKeyboardLayout/
// ActivateKeyboardLayout, the shell's drag-and-drop notifications; macOS: TextInputSources and the
// pasteboard), which this machine lacks. The keyboard layout asked for is only logged; no local drags
// are reported.
using GalroLio.Log;

namespace GalroLio.Common
{
    public static partial class CommonRaOsObjects
    {
        public static IIncomingKeyboardEvents NewIncomingKeyboardEvents() => new IncomingKeyboardEvents();

        public static IDragDropFilesEvents NewDragDropFilesEvents() => new DragDropFilesEvents();

        private class IncomingKeyboardEvents : IIncomingKeyboardEvents
        {
            public void SwitchKeyboard(string layout)
            {
                AppLog.Instance.Notice("RA_OS", $"SwitchKeyboard({layout})");
            }

            public void Terminate()
            {
            }
        }

        private class DragDropFilesEvents : IDragDropFilesEvents
        {
            public event DragDropFilesEventHandler DragDropFilesEventHandler;

            public void Hook()
            {
            }

            public void Unhook()
            {
            }
        }
    }
}
