using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// Two-factor backup codes: list, regenerate, save (Setup2FaAltCodesControlVM).
    /// </summary>
    public partial class Setup2FaAltCodesControl : UserControl
    {
        public Setup2FaAltCodesControl()
        {
            InitializeComponent();
        }
    }
}
