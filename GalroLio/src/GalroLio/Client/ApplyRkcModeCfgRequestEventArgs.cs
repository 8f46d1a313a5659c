using System;

namespace GalroLio.Client
{
    /// <summary>
    /// A reserved key combination (Alt+Tab, Win...) pressed before the user chose where such keys apply.
    /// </summary>
    public class ApplyRkcModeCfgRequestEventArgs : EventArgs
    {
        public string KeyCombination;
    }
}
