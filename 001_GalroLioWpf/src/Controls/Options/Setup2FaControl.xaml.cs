using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// Two-factor set-up: the QR code and manual code of a new secret (Setup2FaControlVM).
    /// </summary>
    public partial class Setup2FaControl : UserControl
    {
        public Setup2FaControl()
        {
            InitializeComponent();
        }
    }
}
