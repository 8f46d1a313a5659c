using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Options
{
    /// <summary>
    /// Options page: start and tray behaviour (GeneralOptionsControlVM, editing GeneralOptionsVM).
    /// </summary>
    public partial class GeneralOptionsControl : UserControl
    {
        public GeneralOptionsControl()
        {
            InitializeComponent();
        }
    }
}
