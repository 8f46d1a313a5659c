using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using GalroLio.Common;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The viewer's sound menu over the app's audio: the remote sound played here on or off, and its
    /// volume. Follows RaAudio's changes until Terminate.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class AudioDevicesVM : NotifyingVM
    {
        public AudioDevicesVM()
        {
            ToggleSoundOutCommand = new CustomCommand(o => RaAudio.Instance.Muted = !RaAudio.Instance.Muted);
            RaAudio.Instance.PropertyChanged += OnAudioPropertyChanged;
        }

        public ICommand ToggleSoundOutCommand { get; }

        public bool SoundOutEnabled => !RaAudio.Instance.Muted;

        public int Volume
        {
            get => RaAudio.Instance.Volume;
            set => RaAudio.Instance.Volume = value;
        }

        private void OnAudioPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SoundOutEnabled));
            OnPropertyChanged(nameof(Volume));
        }

        public void Terminate()
        {
            RaAudio.Instance.PropertyChanged -= OnAudioPropertyChanged;
        }
    }
}
