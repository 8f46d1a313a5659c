using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Activation
{
    /// <summary>
    /// Trial activation: the user's e-mail, or a trial activation code (TrialActivationControlVM).
    /// </summary>
    public partial class TrialActivationControl : UserControl
    {
        public TrialActivationControl()
        {
            InitializeComponent();
        }
    }
}
