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
    /// The session recording switch of a window (the viewer's or the main window's), over its owner's
    /// recorder. A session starts recording by itself when the owner's auto-start setting is on.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public abstract class SessionRecordVM : INotifyPropertyChanged
    {
        protected readonly ISessionRecordVmOwner Owner;

        protected SessionRecordVM(ISessionRecordVmOwner owner)
        {
            Owner = owner;
            ToggleCommand = new CustomCommand(o => Toggle());
        }

        /// <summary>The theme dictionary under /Themes/ that SessionRecordControl loads.</summary>
        public virtual string ControlStyle => "SessionRecord.xaml";

        protected abstract bool AutoStart { get; }

        public ICommand ToggleCommand { get; }

        public bool InProgress => Owner.SessionRecordingInProgress;

        public string ToggleText => InProgress ? Resources.mnuStopSessionRecording : Resources.mnuStartSessionRecording;

        /// <summary>
        /// start: a session began, recording starts when auto-start is set; otherwise it ended and a running
        /// recording stops.
        /// </summary>
        public void AutoToggleSessionRecording(bool start)
        {
            if (start ? AutoStart && !InProgress && Owner.SessionRecordingStartEnabled(out _) : InProgress)
                Owner.ToggleSessionRecording();
            Refresh();
        }

        private void Toggle()
        {
            if (!InProgress && !Owner.SessionRecordingStartEnabled(out var message))
            {
                Owner.GetActiveDialogWindowVm?.ShowMessageBox(new MessageBoxParameters { MessageText = message, MessageBoxImage = MessageBoxImage.Warning });
                return;
            }
            Owner.ToggleSessionRecording();
            Refresh();
        }

        public void Refresh()
        {
            OnPropertyChanged(nameof(InProgress));
            OnPropertyChanged(nameof(ToggleText));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>The viewer's recording of the remote screen.</summary>
    public class SessionRecordClientVM : SessionRecordVM
    {
        public SessionRecordClientVM(ISessionRecordVmOwner owner) : base(owner)
        {
        }

        protected override bool AutoStart => RaConfig.Instance.VideoConfig.AutoStartRecorderOnClient;
    }
}
