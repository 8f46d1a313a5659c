using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Activation
{
    /// <summary>
    /// Licence activation: e-mail and licence key (LicenseActivationControlVM).
    /// </summary>
    public partial class LicenseActivationControl : UserControl
    {
        public LicenseActivationControl()
        {
            InitializeComponent();
        }
    }
}
