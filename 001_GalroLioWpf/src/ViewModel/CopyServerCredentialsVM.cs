/*
 * Holds this computer's id and password for a menu. SetCredentials fills a private credentials
 * object and builds the menu header text from it. The copy command puts the id and PIN on the
 * clipboard, each after its localized label.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using TorbeRo.Shared.WPF;
using GalroLio.Common;
using GalroLio.Server;
using GalroLio.WinApi;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class CopyServerCredentialsVM : INotifyPropertyChanged
    {
        private const string ClsName = "CopyServerCredentialsVM";

        public ICommand CopyToClipboardCommand { get; protected set; }

        private readonly ServerCredentials _credentials = new ServerCredentials();
        public CopyServerCredentialsVM()
        {
            CopyToClipboardCommand = new CustomCommand(CopyToClipboard);
        }

        public void SetCredentials(ServerCredentials serverCredentials)
        {
            // Calls Copy on the incoming object with the view model's own instance as argument; a
            // null argument throws here.
            serverCredentials.Copy(_credentials);

            CopyToClipboardMenuHeader = string.Format(Wpf.Properties.Resources.mnuCopyThisComputerIdAndPin, _credentials.Id, _credentials.Password);
        }

        private void CopyToClipboard(object emptyObject)
        {
            try
            {
                // Two lines separated by CRLF; any clipboard failure is logged and otherwise
                // ignored.
                WinApiClipboard.SetText($"{Wpf.Properties.Resources.strComputerId} {_credentials.Id}\r\n{Wpf.Properties.Resources.strPin} {_credentials.Password}");
            }
            catch (Exception e)
            {
                Logger.Error("CopyServerCredentialsVM.CopyToClipboard", e);
            }
        }

        private string _copyToClipboardMenuHeader;
        public string CopyToClipboardMenuHeader
        {
            set
            {
                _copyToClipboardMenuHeader = value;
                // Raised so the bound menu item shows the text built by SetCredentials.
                OnPropertyChanged("CopyToClipboardMenuHeader");
            }
            get
            {
                return _copyToClipboardMenuHeader;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        [Obfuscation(Exclude = true)]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
