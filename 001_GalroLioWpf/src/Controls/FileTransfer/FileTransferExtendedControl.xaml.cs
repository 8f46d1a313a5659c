using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.FileTransfer
{
    /// <summary>
    /// The file transfer manager: this computer's pane and the remote one's, with the upload and download
    /// statistics under them.
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class FileTransferExtendedControl : UserControl
    {
        public FileTransferExtendedControl()
        {
            InitializeComponent();
        }
    }
}
