/*
 * Invitation confirmation dialog that adds two user choices to the base confirmation: whether to
 * connect to the remote computer, which starts true, and whether to grant full control.
 */
using System.Reflection;
using System.Windows;
using GalroLio.Common;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.Invitations
{
    [System.Reflection.Obfuscation]
    public class ConfirmInvitationVM : ConfirmInvitationVMBase
    {
        private bool _connectToRemoteComputer = true;
        public bool ConnectToRemoteComputer
        {
            get { return _connectToRemoteComputer; }
            set
            {
                _connectToRemoteComputer = value;
                OnPropertyChanged("ConnectToRemoteComputer");
            }
        }

        private bool _isFullControl = true;
        public bool IsFullControl
        {
            get
            {
                return _isFullControl;
            }
            set
            {
                _isFullControl = value;
                OnPropertyChanged("IsFullControl");
            }
        }

        public ConfirmInvitationVM() : base()
        {
			// The constructor replaces the field's initial true with the server configuration
			// default. It goes through the setter, so a change notification is raised.
			IsFullControl = RaConfig.Instance.ServerConfig.DefaultClientControlEnabled;
        }
    }
}
