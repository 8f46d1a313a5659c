using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using TorbeRo.Shared.WPF;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// Binding state for one connection entry; the entry with an empty ClientId stands for the
    /// server itself. Derived classes carry out the control, audio and disconnect actions.
    /// </summary>
    [Obfuscation( Feature = "renaming", ApplyToMembers = false)]
    public abstract class ConnectionInfoVMBase : INotifyPropertyChanged
    {
        private readonly RaConnection _raConnection;

        private string _clientId;
        private string _computerName;
        private string _userName;
        private bool _isExclusive;
        private SioState _state;
        private bool _isControlEnabled;
        private bool _isUnattended;
        private RaSoundState _soundState;
        private bool _isTypingInChat;
        private bool _isSessionRecordingON;
        private string _briefInfo;
        private bool _canSpeak = true;
        private bool _canHear = true;
        private ClientControlState _controlState;

        public abstract void SetClientControlEnabled(bool controlEnabled);
        public abstract void DisconnectClient();
        protected abstract void SetClientAudioParameters(RaAudioParameters audioParameters);

        public ICommand SetClientControlEnabledCommand { get; protected set; }
        public ICommand SetClientControlDisabledCommand { get; protected set; }
        public ICommand DisconnectClientCommand { get; protected set; }
        public ICommand ToggleClientCanHearCommand { get; protected set; }
        public ICommand ToggleClientCanSpeakCommand { get; protected set; }

        public string ClientId
        {
            get { return _clientId; }
            set
            {
                _clientId = value;
                OnPropertyChanged("ClientId");
                // IsServer is derived from ClientId, so it must be raised here too or bindings to
                // it go stale.
                OnPropertyChanged("IsServer");
            }
        }

        /// <summary>
        /// A null or empty id matches only the server entry; any other id matches only a client
        /// entry with that exact, case-sensitive ID.
        /// </summary>
        public bool Match(string clientId)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                return IsServer;
            }

            return !IsServer && clientId == ClientId;
        }

        public bool IsServer
        {
            get
            {
                return string.IsNullOrEmpty(ClientId);
            }
        }

        public string ComputerName
        {
            get { return _computerName; }
            set
            {
                _computerName = value;
                SetBriefInfo();
                OnPropertyChanged("ComputerName");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                SetBriefInfo();
                OnPropertyChanged("UserName");
            }
        }

        public bool IsExclusive
        {
            get { return _isExclusive; }
            set
            {
                _isExclusive = value;
                SetBriefInfo();
                OnPropertyChanged("IsExclusive");
            }
        }

        public SioState State
        {
            get { return _state; }
            set
            {
                _state = value;
                SetBriefInfo();
                SetControlState();
                OnPropertyChanged("State");
            }
        }

        public bool IsControlEnabled
        {
            get { return _isControlEnabled; }
            set
            {
                _isControlEnabled = value;
                SetBriefInfo();
                SetControlState();
                OnPropertyChanged("IsControlEnabled");
            }
        }

        public bool IsUnattended
        {
            get { return _isUnattended; }
            set
            {
                _isUnattended = value;
                OnPropertyChanged("IsUnattended");
            }
        }

        public RaSoundState SoundState
        {
            // Reports muted whenever CanSpeak is false, whatever was last stored; the CanSpeak
            // setter raises SoundState for that reason.
            get { return CanSpeak ? _soundState : RaSoundState.RaMuted; }
            set
            {
                // Compared against the stored value, not the reported one, so storing a new state
                // while CanSpeak is false still raises SoundState.
                if (_soundState != value)
                {
                    _soundState = value;
                    OnPropertyChanged("SoundState");
                    RefreshToggleCanSpeakProperties();
                }
            }
        }

        public bool IsTypingInChat
        {
            get
            {
                return _isTypingInChat;
            }
            set
            {
                _isTypingInChat = value;
                OnPropertyChanged("IsTypingInChat");
                OnPropertyChanged("IsTypingInChatString");
            }
        }

        public string IsTypingInChatString
        {
            get
            {
                Console.WriteLine(_isTypingInChat ? Wpf.Properties.Resources.strTyping : string.Empty);
                return _isTypingInChat ? Wpf.Properties.Resources.strTyping : string.Empty;
            }
        }

        public bool IsSessionRecordingON
        {
            get { return _isSessionRecordingON; }
            set
            {
                _isSessionRecordingON = value;
                SetBriefInfo();
                OnPropertyChanged("IsSessionRecordingON");
            }
        }

        public string BriefInfo
        {
            get { return _briefInfo; }
            set
            {
                _briefInfo = value;
                OnPropertyChanged("BriefInfo");
            }
        }

        /// <summary>
        /// Called by every setter that feeds the summary text; the base uses only the computer
        /// name, and overrides can combine the other fields.
        /// </summary>
        protected virtual void SetBriefInfo()
        {
            BriefInfo = _computerName;
        }

        public RaVersionInfo GetVersion()
        {
            return _raConnection.GetPartnerIdentity().VersionInfo;
        }

        public ClientControlState ClientControlState
        {
            get { return _controlState; }
            set
            {
                _controlState = value;
                OnPropertyChanged("ClientControlState");
            }
        }

        /// <summary>
        /// Goes through the property, so a ClientControlState change is raised; it needs a
        /// connection, which the parameterless constructor never sets.
        /// </summary>
        private void SetControlState()
        {
            ClientControlState = _raConnection.ControlState;
        }

        public bool CanSpeak
        {
            get
            {
                return _canSpeak;
            }
            set
            {
                _canSpeak = value;
                OnPropertyChanged("CanSpeak");
                OnPropertyChanged("SoundState");
                RefreshToggleCanSpeakProperties();
            }
        }

        private void RefreshToggleCanSpeakProperties()
        {
            OnPropertyChanged("ToggleClientCanSpeakEnabled");
            OnPropertyChanged("ToggleClientCanSpeakCommandTooltip");
            OnPropertyChanged("ToggleClientCanSpeakCommandHeader");
        }

        /// <summary>
        /// Speak toggling is offered only for client entries, never for the server entry.
        /// </summary>
        public bool ToggleClientCanSpeakEnabled
        {
            get { return !IsServer; }
        }

        public string ToggleClientCanSpeakCommandHeader
        {
            get { return _canSpeak ? Wpf.Properties.Resources.mnuMute : Wpf.Properties.Resources.mnuUnmute; }
        }

        public string ToggleClientCanSpeakCommandTooltip
        {
            // Null for the server entry, so no tooltip appears there.
            get { return ToggleClientCanSpeakEnabled ? _canSpeak ? Wpf.Properties.Resources.strClickToMute : Wpf.Properties.Resources.strClickToUnmute : null; }
        }

        public bool CanHear
        {
            get { return _canHear; }
            set
            {
                _canHear = value;
                OnPropertyChanged("CanHear");
            }
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Leaves the connection and all commands null; State, IsControlEnabled and GetVersion need
        /// a connection.
        /// </summary>
        protected ConnectionInfoVMBase()
        {
        }

        protected ConnectionInfoVMBase(RaConnection raConnection)
        {
            _raConnection = raConnection;

            SetClientControlEnabledCommand = new CustomCommand(parameter =>
            {
                SetClientControlEnabled(true);
            });
            SetClientControlDisabledCommand = new CustomCommand(parameter =>
            {
                SetClientControlEnabled(false);
            });
            DisconnectClientCommand = new CustomCommand(parameter =>
            {
                DisconnectClient();
            });

            // Changes raised during construction reach no one, since no handler can subscribe
            // before the constructor returns.
            CanHear = raConnection.Audio.CanHear;
            CanSpeak = raConnection.Audio.CanSpeak;

            ToggleClientCanHearCommand = new CustomCommand(ToggleClientCanHear);
            ToggleClientCanSpeakCommand = new CustomCommand(ToggleClientCanSpeak);

            // Setters are used instead of fields so BriefInfo and the control state get computed;
            // _raConnection must already be assigned for State and IsControlEnabled.
            ClientId = raConnection.ClientId;
            ComputerName = _raConnection.GetPartnerDisplayComputerName();
            UserName = _raConnection.GetPartnerIdentity().SystemInfo.UserName;
            IsExclusive = _raConnection.Exclusive;
            State = _raConnection.State;
            IsControlEnabled = _raConnection.ControlEnabled;
            IsUnattended = _raConnection.Unattended.IsSet;
        }

        /// <summary>
        /// The local flag flips first and both flags are sent together, so the other one is resent
        /// unchanged; the flip stays even if sending throws.
        /// </summary>
        private void ToggleClientCanHear(object o)
        {
            CanHear = !CanHear;
            SetClientAudioParameters(new RaAudioParameters(_canHear, _canSpeak));
        }

        private void ToggleClientCanSpeak(object o)
        {
            CanSpeak = !CanSpeak;
            SetClientAudioParameters(new RaAudioParameters(_canHear, _canSpeak));
        }
    }
}
