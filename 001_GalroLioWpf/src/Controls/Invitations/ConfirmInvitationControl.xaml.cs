using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Invitations
{
    /// <summary>
    /// An invitation from another computer: connect to it, or let it connect here (ConfirmInvitationVM).
    /// </summary>
    public partial class ConfirmInvitationControl : UserControl
    {
        public ConfirmInvitationControl()
        {
            InitializeComponent();
        }
    }
}
