using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Invitations
{
    /// <summary>
    /// An inverted invitation: the inviting computer connects to this one, or a refusal with a message (ConfirmRevertedInvitationVM).
    /// </summary>
    public partial class ConfirmRevertedInvitationControl : UserControl
    {
        public ConfirmRevertedInvitationControl()
        {
            InitializeComponent();
        }
    }
}
