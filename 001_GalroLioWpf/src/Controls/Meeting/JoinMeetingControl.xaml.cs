using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Meeting
{
    /// <summary>
    /// A meeting id to join, or a computer id to connect to (EnterInvitationVM).
    /// </summary>
    public partial class JoinMeetingControl : UserControl
    {
        public JoinMeetingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An id or link on the clipboard fills the empty box.
        /// </summary>
        private void TxtInvitationLink_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ((GalroLio.Wpf.ViewModel.Invitations.EnterInvitationVM)DataContext).LoadLinkFromClipboard(txtInvitationLink);
        }
    }
}
