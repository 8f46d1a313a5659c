/*
 * Dialog for answering a reverted invitation. It shows a bindable main message and owns a nested
 * view model for entering a refusal message, created once in the constructor. Both buttons store
 * the result on the owner window and then close it.
 */
using System.Windows;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.Invitations
{
    [System.Reflection.Obfuscation]
    public class ConfirmRevertedInvitationVM : DialogWindowVM
    {
        private string _mainMessage;
        private readonly EnterRefusalMessageVM _enterRefusalMessage;

        public ConfirmRevertedInvitationVM() : base()
        {
            OkButtonCommand = new CustomCommand(parameter => { 
                CloseCommand(true);
            });
            CancelButtonCommand = new CustomCommand(parameter => {
                CloseCommand(false);
            });
            _enterRefusalMessage = new EnterRefusalMessageVM();
        }
        /// <summary>
        /// Requires OwnerWindow to be set. Unlike ConfirmInvitationVMBase, Close is called
        /// explicitly after DialogResult is stored.
        /// </summary>
        private void CloseCommand(bool dialogResult)
        {
            OwnerWindow.DialogResult = dialogResult;
            OwnerWindow.Close();
        }



        
        public string MainMessage
        {
            get { return _mainMessage; }
            set
            {
                _mainMessage = value;
                OnPropertyChanged("MainMessage");
            }
        }

        /// <summary>
        /// Read-only, so the same refusal-message instance serves the whole life of the dialog.
        /// </summary>
        public EnterRefusalMessageVM EnterRefusalMessage
        {
            get { return _enterRefusalMessage; }
        }

        public override Visibility BottomPanelVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility OkButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility CancelButtonVisibility
        {
            get { return Visibility.Visible; }
        }
    }
}
