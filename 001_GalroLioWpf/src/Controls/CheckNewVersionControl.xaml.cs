using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Update check: the state of the check, the new version's notes and the download progress (CheckNewVersionVM).
    /// </summary>
    public partial class CheckNewVersionControl : UserControl
    {
        public CheckNewVersionControl()
        {
            InitializeComponent();
        }
    }
}
