using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Activation
{
    /// <summary>
    /// Freeware activation: the user's e-mail (FreewareActivationControlVM).
    /// </summary>
    public partial class FreewareActivationControl : UserControl
    {
        public FreewareActivationControl()
        {
            InitializeComponent();
        }
    }
}
