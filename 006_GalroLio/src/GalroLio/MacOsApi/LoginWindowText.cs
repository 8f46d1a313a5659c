/*
 * Reads and writes the LoginwindowText key in the system loginwindow preferences by running
 * defaults through bash. Reset writes an empty string and does not delete the key, and Get returns
 * the command's raw output.
 */
using System.Text;

namespace GalroLio.MacOsApi;

public class LoginWindowText
{
    public void Set(string text)
    {
        SetImpl(text);
    }

    public void Reset()
    {
        SetImpl("");
    }

    public string Get()
    {
        return _terminalCommand.Run(
            " -c \"defaults read /Library/Preferences/com.apple.loginwindow LoginwindowText\"", true, true);
    }

    #region Private section

    private static readonly TerminalCommand _terminalCommand = new("/bin/bash");

    private void SetImpl(string text)
    {
        var quotedText = QuoteForBash(text);
        _terminalCommand.Run(
            " -c \"defaults write /Library/Preferences/com.apple.loginwindow LoginwindowText " + quotedText + "\"",
            false, true);
    }

    /// <summary>
    /// Uses the same byte-wise $'\xNN' quoting as FilePermissions, so the text reaches defaults as
    /// a single argument.
    /// </summary>
    private static string QuoteForBash(string value)
    {
        var sb = new StringBuilder("$'");
        foreach (var b in Encoding.UTF8.GetBytes(value ?? string.Empty))
        {
            sb.Append("\\x").Append(b.ToString("x2"));
        }

        return sb.Append('\'').ToString();
    }

    #endregion
}
