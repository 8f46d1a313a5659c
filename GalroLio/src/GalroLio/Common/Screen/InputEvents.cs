using System;

namespace GalroLio.Common.Screen
{
    /// <summary>
    /// Local mouse events that the session reports to the viewer: none, or the icon of a special
    /// state of the pointer.
    /// </summary>
    public enum SpecialIconId
    {
        Undefined,
        DragDrop
    }

    public class MouseEventHandlerArgs : EventArgs
    {
        public SpecialIconId SpecialIconId { get; }

        public MouseEventHandlerArgs(SpecialIconId specialIconId)
        {
            SpecialIconId = specialIconId;
        }
    }
}
