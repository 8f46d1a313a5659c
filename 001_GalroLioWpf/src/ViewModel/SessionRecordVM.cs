using System.ComponentModel;
using System.Windows;
using GalroLio.Common;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The session record button (SessionRecordControl): starts and stops the recording of the
    /// owner's sessions.
    /// </summary>
    [System.Reflection.Obfuscation]
    public abstract class SessionRecordVM : INotifyPropertyChanged
    {
        protected readonly ISessionRecordVmOwner Owner;

        protected SessionRecordVM(ISessionRecordVmOwner owner)
        {
            Owner = owner;
            ToggleSessionRecordingCommand = new CustomCommand(parameter => ToggleSessionRecording());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The theme dictionary (/Themes/...) of the control.
        /// </summary>
        public virtual string ControlStyle => "SessionRecord.xaml";

        public CustomCommand ToggleSessionRecordingCommand { get; }

        public bool SessionRecordingInProgress => Owner.SessionRecordingInProgress;

        public string ToggleSessionRecordingText => SessionRecordingInProgress ? Resources.mnuStopSessionRecording : Resources.mnuStartSessionRecording;

        public bool IsEnabled => !Owner.IsOnSecureDesktop;

        /// <summary>
        /// A start the owner doesn't allow yet shows its reason.
        /// </summary>
        public void ToggleSessionRecording()
        {
            if (!SessionRecordingInProgress && !Owner.SessionRecordingStartEnabled(out var message))
            {
                Owner.GetActiveDialogWindowVm?.ShowMessageBox(new MessageBoxParameters
                {
                    MessageText = message, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = MessageBoxImage.Information
                });
                return;
            }
            Owner.ToggleSessionRecording();
            OnRecordingChanged();
        }

        /// <summary>
        /// Whether a session is recorded from its start (the settings).
        /// </summary>
        protected abstract bool AutoStart { get; }

        /// <summary>
        /// The sessions began (start: recorded when AutoStart) or ended (a recording running is stopped).
        /// </summary>
        public void AutoToggleSessionRecording(bool start)
        {
            if (start ? AutoStart && !SessionRecordingInProgress : SessionRecordingInProgress)
            {
                Owner.ToggleSessionRecording();
                OnRecordingChanged();
            }
        }

        protected void OnRecordingChanged()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SessionRecordingInProgress)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToggleSessionRecordingText)));
        }
    }

    /// <summary>
    /// The incoming side's record: the engine records the sessions of this machine's clients.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class SessionRecordServerVM : SessionRecordVM
    {
        public SessionRecordServerVM(ISessionRecordVmOwner owner) : base(owner)
        {
        }

        protected override bool AutoStart => RaConfig.Instance.VideoConfig.AutoStartRecorderOnServer;
    }
}
