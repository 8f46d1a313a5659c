using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// Options page: the proxy server (ProxySettingsControlVM, editing ProxySettingsVM).
    /// </summary>
    public partial class ProxySettingsControl : UserControl
    {
        public ProxySettingsControl()
        {
            InitializeComponent();
        }
    }
}
