using System;
using System.Collections.Generic;

namespace GalroLio.Common
{
    /// <summary>
    /// Files that a local drag on the session's desktop carries.
    /// </summary>
    public class DragDropFilesEventArgs : EventArgs
    {
        public List<string> Files { get; }

        public DragDropFilesEventArgs(List<string> files)
        {
            Files = files;
        }
    }

    public delegate void DragDropFilesEventHandler(object sender, DragDropFilesEventArgs e);

    /// <summary>
    /// Reports the files of local drags while hooked.
    /// </summary>
    public interface IDragDropFilesEvents
    {
        event DragDropFilesEventHandler DragDropFilesEventHandler;
        void Hook();
        void Unhook();
    }

    /// <summary>
    /// Replays key events and switches the keyboard layout of the session.
    /// </summary>
    public interface IIncomingKeyboardEvents
    {
        void SwitchKeyboard(string layout);
        void Terminate();
    }
}
