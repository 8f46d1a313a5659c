using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The viewer's panel of a command-line session: the remote shell's output, the command typed and the
    /// commands sent before.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class OutgoingCommandLineVM : NotifyingVM
    {
        private readonly IRemoteDesktopWindowInternal _owner;
        private string _commandText = string.Empty;
        private string _output = string.Empty;
        private string _title;

        public OutgoingCommandLineVM(IRemoteDesktopWindowInternal owner)
        {
            _owner = owner;
            SendCommand = new CustomCommand(o => Send());
            CancelCommand = new CustomCommand(o => _owner.GetEventsHandler()?.SendCommandLineCommand(null));
        }

        public ICommand SendCommand { get; }
        public ICommand CancelCommand { get; }
        public ObservableCollection<string> History { get; } = new ObservableCollection<string>();

        public string CommandText
        {
            get => _commandText;
            set
            {
                _commandText = value ?? string.Empty;
                OnPropertyChanged(nameof(CommandText));
            }
        }

        public string Output
        {
            get => _output;
            private set
            {
                _output = value;
                OnPropertyChanged(nameof(Output));
            }
        }

        public string Title
        {
            get => _title;
            private set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>The panel's title: the remote computer's shell.</summary>
        public void SetLayout()
        {
            var connection = _owner.GetOutgoingConnection();
            Title = $"{_owner.GetTitleBase()} - {connection?.Unattended.CommandLineMode.SysCmdApplication}";
        }

        public void SetFocus()
        {
            (_owner.GetOwnerWindow()?.FindName("tbxCommandLine") as UIElement)?.Focus();
        }

        public void SetCommandLineResponse(string response)
        {
            Output += response;
        }

        private void Send()
        {
            var command = CommandText;
            History.Remove(command);
            History.Insert(0, command);
            CommandText = string.Empty;
            _owner.GetEventsHandler()?.SendCommandLineCommand(command);
        }
    }
}
