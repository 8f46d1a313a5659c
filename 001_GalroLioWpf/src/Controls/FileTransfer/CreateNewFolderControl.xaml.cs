using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.FileTransfer
{
    /// <summary>
    /// Asks for a new folder's name (the file transfer manager's panes).
    /// </summary>
    [System.Reflection.Obfuscation]
    public partial class CreateNewFolderControl : UserControl
    {
        public CreateNewFolderControl()
        {
            InitializeComponent();
        }
    }
}
