/*
 * Shared base for invitation confirmation dialogs. Assigning SystemInfo copies its computer name
 * into ComputerName, which rebuilds the title from a localized format string. OK and Cancel set
 * the owner window's DialogResult to true or false.
 */
using System.Reflection;
using System.Windows;
using GalroLio.Common;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.Invitations
{
    [System.Reflection.Obfuscation]
    public class ConfirmInvitationVMBase : DialogWindowVM
    {
        private RaSystemInfo _systemInfo;
        public RaSystemInfo SystemInfo
        {
            get { return _systemInfo; }
            // A null value throws here because its computer name is read at once. No notification
            // is raised for SystemInfo itself, only for the properties ComputerName updates.
            set
            {
                _systemInfo = value;
                ComputerName = _systemInfo.ComputerName;
            }
        }

        private string _computerName;

        public string ComputerName
        {
            get { return _computerName; }
            set
            {
                _computerName = value;
                // Title has no setter, so it changes only through ComputerName. That is why its
                // backing field is written here and its notification is raised by hand.
                _title = string.Format(Resources.strInvitationFrom, _computerName);
                OnPropertyChanged("ComputerName");
                OnPropertyChanged("Title");
            }
        }

        private string _title;
        public override string Title
        {
            get
            {
                return _title;
            }
        }

        public override Visibility BottomPanelVisibility
        {
            get{return Visibility.Visible;}
        }

        public override Visibility OkButtonVisibility
        {
            get{return Visibility.Visible;}
        }

        public override bool OkButtonIsDefault
        {
            get { return true; }
        }

        public override Visibility CancelButtonVisibility
        {
            get{return Visibility.Visible;}
        }

        public ConfirmInvitationVMBase()
        {
            // Setting DialogResult on a window opened with ShowDialog closes it, so no Close call
            // follows. OwnerWindow must be set before either button is used.
            OkButtonCommand = new CustomCommand(parameter => { OwnerWindow.DialogResult = true; });
            CancelButtonCommand = new CustomCommand(parameter => { OwnerWindow.DialogResult = false; });
        }
    }
}
