using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.FileTransfer
{
    /// <summary>
    /// Progress of one incoming transfer task (pasted clipboard files).
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class FileTransferProgressControl : UserControl
    {
        public FileTransferProgressControl()
        {
            InitializeComponent();
        }
    }
}
