using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Activation
{
    /// <summary>
    /// Offline activation: the service key to send, then the activation key received (OfflineActivationControlVM, set by BaseActivationControlVM).
    /// </summary>
    public partial class OfflineActivationControl : UserControl
    {
        public OfflineActivationControl()
        {
            InitializeComponent();
        }
    }
}
