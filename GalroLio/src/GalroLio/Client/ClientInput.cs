using System;
using System.Collections.Generic;

namespace GalroLio.Client
{
    /// <summary>
    /// One mouse input for the remote side (Windows' MOUSEINPUT): X and Y in the remote screen's pixels
    /// when Flags has the absolute flag.
    /// </summary>
    [Serializable]
    public class MouseBriefInput
    {
        public int X;
        public int Y;
        public int Flags;
        public int MouseData;
    }

    /// <summary>
    /// A mouse input as the local hook gives it: window coordinates and the monitor's scale.
    /// </summary>
    public class MouseBriefInputExt : MouseBriefInput
    {
        public double ScaleFactorX = 1;
        public double ScaleFactorY = 1;
    }

    /// <summary>
    /// One key input for the remote side (Windows' KEYBDINPUT).
    /// </summary>
    [Serializable]
    public class KeyboardBriefInput
    {
        public int VirtualKeyCode;
        public ushort ScanCode;
        public int Flags;
    }

    public class MouseEventArgs : EventArgs
    {
        public List<MouseBriefInputExt> MouseBriefInputsExt = new List<MouseBriefInputExt>();
    }

    /// <summary>
    /// Keys caught by the keyboard hook; the handler answers through DisabledStateValue whether they were
    /// taken.
    /// </summary>
    public class KeyboardEventArgs : EventArgs
    {
        public enum DisabledState
        {
            NotDisabled,
            Any,
            NotSupported
        }

        public List<KeyboardBriefInput> KeyboardBriefInputs = new List<KeyboardBriefInput>();
        public KeyCombinations DetectedKeyCombinations = new KeyCombinations();
        public DisabledState DisabledStateValue;

        public class KeyCombinations
        {
            public bool ToggleMonitorView;
        }
    }
}
