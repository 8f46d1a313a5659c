using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Activation
{
    /// <summary>
    /// The activation wizard's first page: free, trial or licence (SelectActivationControlVM).
    /// </summary>
    public partial class SelectActivationControl : UserControl
    {
        public SelectActivationControl()
        {
            InitializeComponent();
        }
    }
}
