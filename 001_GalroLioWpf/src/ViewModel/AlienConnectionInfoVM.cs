using System.ComponentModel;
using System.Reflection;
using GalroLio.Client;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// One participant of the viewer's session (meetings and shared sessions): its name, sound and typing
    /// state. A null client id is the presenter made up when the server sent no list.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class AlienConnectionInfoVM : INotifyPropertyChanged
    {
        private string _computerName;
        private RaSoundState _soundState;
        private bool _isTypingInChat;

        public AlienConnectionInfoVM(AlienConnection alienConnection, IDisplayEventsHandler eventsHandler)
            : this(alienConnection.ClientId, alienConnection.ComputerName, alienConnection.UserName, alienConnection.CanHear, alienConnection.CanSpeak)
        {
            IsServer = alienConnection.IsServer;
        }

        public AlienConnectionInfoVM(string clientId, string computerName, string userName, bool canHear, bool canSpeak)
        {
            ClientId = clientId;
            _computerName = computerName;
            UserName = userName;
            CanHear = canHear;
            CanSpeak = canSpeak;
        }

        public string ClientId { get; }
        public string UserName { get; }
        public bool CanHear { get; }
        public bool CanSpeak { get; }
        public bool IsServer { get; }

        public string ComputerName
        {
            get => _computerName;
            set
            {
                _computerName = value;
                OnPropertyChanged(nameof(ComputerName));
            }
        }

        public RaSoundState SoundState
        {
            get => _soundState;
            set
            {
                _soundState = value;
                OnPropertyChanged(nameof(SoundState));
            }
        }

        public bool IsTypingInChat
        {
            get => _isTypingInChat;
            set
            {
                _isTypingInChat = value;
                OnPropertyChanged(nameof(IsTypingInChat));
            }
        }

        public bool Match(string clientId) => ClientId == clientId;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
