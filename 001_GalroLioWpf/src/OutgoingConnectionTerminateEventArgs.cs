using System;

namespace GalroLio.Wpf
{
    /// <summary>
    /// A viewer session's window closed: the starter's id and what the window asks of the main window next.
    /// </summary>
    public class OutgoingConnectionTerminateEventArgs : EventArgs
    {
        public Guid Id { get; }
        public OutConnDisplayTerminateArgs Args;

        public OutgoingConnectionTerminateEventArgs(Guid id)
        {
            Id = id;
        }
    }
}
