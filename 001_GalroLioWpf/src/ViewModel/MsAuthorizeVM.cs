using System;
using System.Threading.Tasks;
using System.Windows;
using GalroLio.Common;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The managed system's account: the service signs in with it (srv-m MsUpdAcc).
    /// </summary>
    [System.Reflection.Obfuscation]
    public class MsAuthorizeVM : DialogWindowVM
    {
        private string _login;

        public MsAuthorizeVM()
        {
            _login = RaConfig.Instance.ManagedSystemConfig.Login;
            OkButtonCommand = new CustomCommand(parameter => Authorize((parameter as System.Windows.Controls.PasswordBox)?.Password));
            CancelButtonCommand = new CustomCommand(parameter => CloseDialog(false));
        }

        public override string Title => Resources.strManagedSystem_SpecifyCredentials;
        public override Visibility BottomPanelVisibility => Visibility.Visible;
        public override Visibility OkButtonVisibility => Visibility.Visible;
        public override Visibility CancelButtonVisibility => Visibility.Visible;

        public string Login
        {
            get => _login;
            set
            {
                _login = value;
                OnPropertyChanged(nameof(Login));
            }
        }

        private void Authorize(string password)
        {
            Task.Run(() =>
            {
                string error;
                bool result;
                try
                {
                    result = RaServiceClient.Instance.MsUpdateAccount(Login, password, out error);
                }
                catch (Exception e)
                {
                    result = false;
                    error = e.Message;
                }
                WpfHelper.InvokeMethod(() =>
                {
                    if (result)
                    {
                        CloseDialog(true);
                        return;
                    }
                    ShowMessageBox(new MessageBoxParameters
                    {
                        MessageText = string.IsNullOrEmpty(error) ? Resources.strManagedSystem_ConnectFailed : error,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Error
                    });
                });
            });
        }
    }
}
