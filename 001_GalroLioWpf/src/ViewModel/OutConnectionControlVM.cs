using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using GalroLio.Common;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// A computer of the recent-connections list, as the id box's drop-down shows it.
    /// </summary>
    public class RecentRemoteServerInfoVM
    {
        public RecentRemoteServerInfoVM(RaClientServerItem serverInfo, bool isActive)
        {
            ServerInfo = serverInfo;
            IsActive = isActive;
        }

        public RaClientServerItem ServerInfo { get; }
        /// <summary>A session to this computer is open.</summary>
        public bool IsActive { get; }
        public string Dsc => string.IsNullOrEmpty(ServerInfo.ComputerName) ? ServerInfo.Id : $"{ServerInfo.Id} ({ServerInfo.ComputerName})";
    }

    /// <summary>
    /// The "control a remote computer" form: the remote id (typed or picked from the recent ones), its public
    /// key, the command-line mode, and Connect, which goes to the events handler.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class OutConnectionControlVM : NotifyingVM
    {
        private IOutConnectionControlEventsHandler _eventsHandler;
        private string _remoteServerId;
        private string _remoteServerRsaPublicKey;
        private RecentRemoteServerInfoVM _selectedRemoteServer;

        public OutConnectionControlVM()
        {
            ConnectCommand = new CustomCommand(o => _eventsHandler?.Connect());
            InitRecentRemoteServersInfo(false);
        }

        public void SetEventsHandler(IOutConnectionControlEventsHandler eventsHandler) => _eventsHandler = eventsHandler;

        public ICommand ConnectCommand { get; }

        public ObservableCollection<RecentRemoteServerInfoVM> RecentRemoteServersInfo { get; } = new ObservableCollection<RecentRemoteServerInfoVM>();

        public CommandLineMode CommandLineMode { get; set; } = new CommandLineMode();

        public string RemoteServerId
        {
            get => _remoteServerId;
            set
            {
                _remoteServerId = value?.Trim();
                OnPropertyChanged(nameof(RemoteServerId));
            }
        }

        public string RemoteServerRsaPublicKey
        {
            get => _remoteServerRsaPublicKey;
            set
            {
                _remoteServerRsaPublicKey = value;
                OnPropertyChanged(nameof(RemoteServerRsaPublicKey));
            }
        }

        /// <summary>Picking a recent computer puts its id in the box.</summary>
        public RecentRemoteServerInfoVM SelectedRemoteServer
        {
            get => _selectedRemoteServer;
            set
            {
                _selectedRemoteServer = value;
                OnPropertyChanged(nameof(SelectedRemoteServer));
                if (value != null)
                    RemoteServerId = value.ServerInfo.Id;
            }
        }

        /// <summary>
        /// Rebuilds the list from the settings' recent computers; keepSelection keeps the picked id selected.
        /// </summary>
        public void InitRecentRemoteServersInfo(bool keepSelection)
        {
            var selectedId = keepSelection ? _selectedRemoteServer?.ServerInfo.Id : null;
            var clientConfig = RaConfig.Instance.ClientConfig;
            RecentRemoteServersInfo.Clear();
            foreach (var item in clientConfig.ServersList.Items)
                RecentRemoteServersInfo.Add(new RecentRemoteServerInfoVM(item, clientConfig.ActiveServersList.GetItem(item.Id) != null));
            _selectedRemoteServer = selectedId == null ? null
                : RecentRemoteServersInfo.FirstOrDefault(item => string.Equals(item.ServerInfo.Id, selectedId, StringComparison.OrdinalIgnoreCase));
            OnPropertyChanged(nameof(SelectedRemoteServer));
        }
    }

    /// <summary>
    /// The viewer's "new connection" dialog: the same form; Connect closes it confirmed when the id is valid
    /// (ValidateRemoteServerId, which reports the error itself).
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class NewOutConnectionVM : DialogWindowVM, IOutConnectionControlEventsHandler
    {
        public NewOutConnectionVM()
        {
            Title = Properties.Resources.strStartNewOutConnection;
            OutConnectionControlVM.SetEventsHandler(this);
        }

        public OutConnectionControlVM OutConnectionControlVM { get; } = new OutConnectionControlVM();

        public Func<string, System.Windows.Window, bool> ValidateRemoteServerId { get; set; }

        /// <summary>The viewer window whose modal controls show this dialog.</summary>
        public System.Windows.Window ModalControlsOwnerWindow { get; set; }

        public bool Confirmed => DialogResult == true;

        public void Connect()
        {
            if (ValidateRemoteServerId == null || ValidateRemoteServerId(OutConnectionControlVM.RemoteServerId, GetOwnerWindow()))
                OkButtonCommand.Execute(null);
        }

        /// <summary>
        /// Nothing: this dialog's form offers no meeting to join (the main window's form does).
        /// </summary>
        public void ConnectToMeeting(string meetingId)
        {
        }

        public IModalControls GetModalControls() => ModalControlsOwnerWindow?.DataContext as IModalControls;

        public System.Windows.Window GetOwnerWindow() => ModalControlsOwnerWindow ?? OwnerWindow;
    }
}
