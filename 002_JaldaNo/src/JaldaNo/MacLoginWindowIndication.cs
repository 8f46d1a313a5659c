/*
 * Shows on the macOS login window that the screen is shared, and puts back whatever text was there
 * before. Text that starts with the UI process name counts as this code's own. Text that belongs
 * to anyone else is kept in _alienText while sharing is on.
 */
using GalroLio.Common;
using GalroLio.MacOsApi;

namespace JaldaNo
{
  public class MacLoginWindowIndication
  {
    private readonly LoginWindowText loginWindowText = new LoginWindowText();
    private readonly string ScreenIsSharedText = $"{RaConfigStatic.MacUiProcessName}: screen is shared";
    private string _alienText = "";

    /// <summary>
    /// Text of ours left over from an earlier run is cleared. Empty text and any other text are
    /// left untouched.
    /// </summary>
    public MacLoginWindowIndication()
    {
      var text = loginWindowText.Get();
      if (string.IsNullOrEmpty(text))
      {
        return;
      }

      if (TextMatches(text))
      {
        loginWindowText.Reset();
      }
    }

    public void SetScreenIsShared(bool isSet, string userInfo = null)
    {
      var text = loginWindowText.Get();

      if (isSet)
      {
        // Calling this again while sharing is on finds our own text, so the first saved foreign
        // text is kept.
        if (!TextMatches(text))
        {
          _alienText = text;
        }

        var newText = ScreenIsSharedText;
        if (!string.IsNullOrEmpty(userInfo))
        {
          // With userInfo "u", the text becomes "<process name>: screen is shared to u".
          newText+= $" to {userInfo}";
        }

        loginWindowText.Set(newText);
      }
      else
      {
        // Restores only when the window still shows our text, so any text set by someone else
        // meanwhile is not overwritten. The saved text is cleared either way.
        if (!string.IsNullOrEmpty(text) && TextMatches(text))
        {
          loginWindowText.Set(_alienText);
        } 

        _alienText = "";
      }
    }

    private bool TextMatches(string text)
    {
      return text.StartsWith($"{RaConfigStatic.MacUiProcessName}");
    }
  }
}
