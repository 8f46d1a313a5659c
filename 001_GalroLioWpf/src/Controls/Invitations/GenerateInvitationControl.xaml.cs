using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Invitations
{
    /// <summary>
    /// An invitation link for this machine: direct or inverted, its lifetime, and the links still valid (GenerateInvitationVM).
    /// </summary>
    public partial class GenerateInvitationControl : UserControl
    {
        public GenerateInvitationControl()
        {
            InitializeComponent();
        }
    }
}
