// Stand-in for GalroLio.WinApi.WinApiClipboard, the app's wrapper of the Win32 clipboard calls,
// which is not in the sources: the Windows Forms clipboard does the same for text.
using System.Windows.Forms;

namespace GalroLio.WinApi
{
    public static class WinApiClipboard
    {
        public static void SetText(string text)
        {
            if (string.IsNullOrEmpty(text))
                Clipboard.Clear();
            else
                Clipboard.SetText(text);
        }

        /// <summary>
        /// False, with text null, when the clipboard holds no text; trim takes the white space off
        /// its ends.
        /// </summary>
        public static bool GetText(out string text, bool trim = false)
        {
            text = Clipboard.ContainsText() ? Clipboard.GetText() : null;
            if (trim)
                text = text?.Trim();
            return text != null;
        }
    }
}
