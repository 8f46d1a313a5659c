using System;
using GalroLio.CommonHelpers;
using GalroLio.Server;

namespace GalroLio.Common.Sd
{
    /// <summary>
    /// What the engine tells the session helper about a session (IN-S-CFG): whether screen changes
    /// are tracked, the one window to share (none: the whole screen), and whether it is a meeting.
    /// </summary>
    [Serializable]
    public class SdSessionParameters : ToAndFromString<SdSessionParameters>
    {
        public bool EvalScreenModifications;
        public WindowInfoBase SelectedWindow;
        public bool IsMeetingInProgress;
    }
}
