using System.Windows.Forms;

namespace TorbeRo.Shared.Controls
{
    /// <summary>
    /// The Windows Forms browser that shows the promo page inside a WindowsFormsHost.
    /// </summary>
    public class ExtendedWebBrowser : WebBrowser
    {
    }
}
