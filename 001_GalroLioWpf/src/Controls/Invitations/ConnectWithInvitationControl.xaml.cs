using System.Windows.Controls;

namespace GalroLio.Wpf.Controls.Invitations
{
    /// <summary>
    /// An invitation link or id to connect with (EnterInvitationVM).
    /// </summary>
    public partial class ConnectWithInvitationControl : UserControl
    {
        public ConnectWithInvitationControl()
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
