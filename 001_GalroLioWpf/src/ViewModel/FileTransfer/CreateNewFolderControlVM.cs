/*
 * Dialog view model that asks for a folder name. Every value assigned to Name passes through
 * FileSystemHelper.ReplaceInvalidFileCharacters before it is stored and announced. OK and Cancel
 * share one close routine that records the result.
 */
using System.Windows;
using GalroLio.CommonHelpers;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    [System.Reflection.Obfuscation]
    public class CreateNewFolderControlVM : DialogWindowVM
    {
        private string _name;

        public CreateNewFolderControlVM()
        {
            OkButtonCommand = new CustomCommand(parameter => CloseCommand(true));
            CancelButtonCommand = new CustomCommand(parameter => CloseCommand(false));
        }

        /// <summary>
        /// DialogResult is stored before closing, so either path can read it. With an owner view
        /// model, closing is left to OnClosed; otherwise the owner window is closed, and nothing
        /// happens when there is none.
        /// </summary>
        private void CloseCommand(bool result)
        {
            DialogResult = result;
            if (OwnerWindowVM != null)
            {
                OnClosed();
            }
            else
            {
                OwnerWindow?.Close();
            }
        }

        
        public string Name
        {
            get { return _name; }
            set
            {
                _name = ValidateName(value);
                OnPropertyChanged("Name");
            }
        }
        private string ValidateName(string value)
        {
            return FileSystemHelper.ReplaceInvalidFileCharacters(value);
        }

        public override Visibility BottomPanelVisibility
        {
            get{ return Visibility.Visible;}
        }

        public override Visibility OkButtonVisibility
        {
            get{return Visibility.Visible;}
        }

        public override Visibility CancelButtonVisibility
        {
            get{return Visibility.Visible;}
        }

        public override bool OkButtonIsDefault
        {
            get { return true; }
        }
    }
}
