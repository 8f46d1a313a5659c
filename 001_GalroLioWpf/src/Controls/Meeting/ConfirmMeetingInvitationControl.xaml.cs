using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Meeting
{
    /// <summary>
    /// A meeting to join (ConfirmMeetingInvitationVM).
    /// </summary>
    public partial class ConfirmMeetingInvitationControl : UserControl
    {
        public ConfirmMeetingInvitationControl()
        {
            InitializeComponent();
        }
    }
}
