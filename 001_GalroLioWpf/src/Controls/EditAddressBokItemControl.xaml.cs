using System.Windows.Controls;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// One address-book contact: id, name, comment and the remote computer's public key (EditAddressBookControlVM).
    /// </summary>
    public partial class EditAddressBokItemControl : UserControl
    {
        public EditAddressBokItemControl()
        {
            InitializeComponent();
        }
    }
}
