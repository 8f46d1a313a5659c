/*
 * Event arguments that report which key combinations the keyboard hook detected; the only flag so
 * far is the one for toggling clients' control.
 */
using System;

namespace GalroLio.Sd;

public class KeyboardEventArgs : EventArgs
{
    public DetectedKeyCombinations DetectedKeyCombinations;

    public KeyboardEventArgs(DetectedKeyCombinations detectedKeyCombinations)
    {
        DetectedKeyCombinations = detectedKeyCombinations;
    }
}

public class DetectedKeyCombinations
{
    public bool ToggleClientsControl;
}
