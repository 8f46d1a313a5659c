using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using GalroLio.Common;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// Base of the viewer's small menu models: property change notification.
    /// </summary>
    public abstract class NotifyingVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// What an unattended session's server does with its user's session when the viewer disconnects
    /// (lock it, or leave it). Offered while this viewer is the session's only client; the choice travels with
    /// the connection's next config change.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class UnattendedAccessDisconnectUi : NotifyingVM
    {
        private readonly IRemoteDesktopWindowInternal _owner;
        private bool _changeModeEnabled;
        private bool _closing;

        public UnattendedAccessDisconnectUi(IRemoteDesktopWindowInternal owner)
        {
            _owner = owner;
            ChangeModeCommand = new CustomCommand(o => SetModeDialog(false));
        }

        public ICommand ChangeModeCommand { get; }

        public bool ChangeModeEnabled
        {
            get => _changeModeEnabled;
            private set
            {
                _changeModeEnabled = value;
                OnPropertyChanged(nameof(ChangeModeEnabled));
            }
        }

        public void EvalChangeModeEnabled()
        {
            var connection = _owner.GetOutgoingConnection();
            ChangeModeEnabled = connection != null && connection.Unattended.IsSet && _owner.GetAlienConnectionsCount() == 0;
        }

        /// <summary>
        /// Asks whether to lock the remote computer on disconnect; onClosing asks it as the disconnect's
        /// confirmation.
        /// </summary>
        public void SetModeDialog(bool onClosing)
        {
            if (!ChangeModeEnabled)
                return;
            var parameters = new MessageBoxParameters
            {
                MessageText = (onClosing ? Resources.strUaDisconnCnf_ConfirmPreface : Resources.strUaDisconnCnf_ConfigPreface) + "\n" + Resources.strUaDisconnCnf_Text2,
                MessageBoxButton = MessageBoxButton.YesNo,
                MessageBoxImage = MessageBoxImage.Question,
                OwnerWindow = _owner.GetOwnerWindow()
            };
            parameters.ActionOnClose = o =>
            {
                if (_closing && !onClosing)
                    return;
                _owner.GetOutgoingConnection().Unattended.DisconnectMode = parameters.MessageBoxResult == MessageBoxResult.Yes
                    ? UnattendedAccessDisconnect.Mode.Default
                    : UnattendedAccessDisconnect.Mode.None;
                _owner.GetEventsHandler()?.OnConfigChangeRequest();
            };
            DialogWindowVM.ShowMessageBoxAsDialog(parameters);
        }

        /// <summary>
        /// The window closes: an answer to a dialog still open is no longer sent.
        /// </summary>
        public void OnClosing()
        {
            _closing = true;
        }
    }

    /// <summary>
    /// The remote computer's own screen and input during the session (black screen, locked input), as the
    /// viewer's menu shows and changes them in the server's screen config.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class ServerInputControlUi : NotifyingVM
    {
        private readonly IRemoteDesktopWindowInternal _owner;

        public ServerInputControlUi(IRemoteDesktopWindowInternal owner)
        {
            _owner = owner;
            ToggleBlackScreenCommand = new CustomCommand(o => Change(c => c.BlackScreen = !c.BlackScreen));
            ToggleLockInputCommand = new CustomCommand(o => Change(c => c.LockInput = !c.LockInput));
        }

        public ICommand ToggleBlackScreenCommand { get; }
        public ICommand ToggleLockInputCommand { get; }

        private InputControlConfig Config => _owner.GetOutgoingConnection()?.ServerScreenConfig?.InputControl;

        public bool MenuEnabled => Config != null && _owner.GetIsControlEnabled();
        public bool BlackScreen => Config?.BlackScreen ?? false;
        public bool LockInput => Config?.LockInput ?? false;

        /// <summary>
        /// Rereads the server's config (after it changed or the control state did).
        /// </summary>
        public void InitMenu()
        {
            OnPropertyChanged(nameof(MenuEnabled));
            OnPropertyChanged(nameof(BlackScreen));
            OnPropertyChanged(nameof(LockInput));
        }

        private void Change(System.Action<InputControlConfig> change)
        {
            if (!MenuEnabled)
                return;
            change(Config);
            _owner.GetEventsHandler()?.OnConfigChangeRequest();
            InitMenu();
        }
    }

    /// <summary>
    /// The connection quality indicator (0: unknown, then worst to best).
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class SignalMeterControlVM : NotifyingVM
    {
        private int _level;

        public int Level
        {
            get => _level;
            set
            {
                _level = value;
                OnPropertyChanged(nameof(Level));
            }
        }
    }
}
