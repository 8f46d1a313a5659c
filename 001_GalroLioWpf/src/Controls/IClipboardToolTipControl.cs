/*
 * Lets a control hand out its clipboard tooltip control and the text that should be copied.
 */
using System.Windows;

namespace GalroLio.Wpf.Controls
{
    [System.Reflection.Obfuscation]
    public interface IClipboardToolTipControl
    {
        ClipboardToolTipControl ClipboardToolTipControl { get; }
        string GetTextForClipboard();        
    }
}
