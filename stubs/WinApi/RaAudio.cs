// Stand-in for GalroLio.Common.RaAudio, the app's Windows audio (sound of the remote side played,
// the microphone sent, the volume of both), which is not in the sources and needs Windows' audio
// devices. It keeps the sound streams the engine hands it, the volume and the on/off switches, and
// plays nothing: the blocks of samples that come in are dropped.
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using GalroLio.Common.Server;

namespace GalroLio.Common
{
    public class RaAudio : IVolumeControl, IAudioEventsHandler
    {
        public static RaAudio Instance { get; } = new RaAudio();

        /// <summary>
        /// Off while the app is on the secure desktop, where it may not use the audio devices.
        /// </summary>
        public static bool Enabled { get; set; } = true;

        private readonly ConcurrentDictionary<string, ISoundItem> _soundItems = new ConcurrentDictionary<string, ISoundItem>();
        private int _volume = 100;
        private bool _muted;
        private bool _recordedSoundOutEnabled = true;
        private bool _forwardedSoundOutEnabled = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Volume
        {
            get => _volume;
            set => Set(ref _volume, Math.Clamp(value, 0, 100), nameof(Volume));
        }

        public bool Muted
        {
            get => _muted;
            set => Set(ref _muted, value, nameof(Muted));
        }

        /// <summary>
        /// The remote side's sound is played here.
        /// </summary>
        public bool RecordedSoundOutEnabled
        {
            get => _recordedSoundOutEnabled;
            set => Set(ref _recordedSoundOutEnabled, value, nameof(RecordedSoundOutEnabled));
        }

        /// <summary>
        /// This side's sound goes to the remote side.
        /// </summary>
        public bool ForwardedSoundOutEnabled
        {
            get => _forwardedSoundOutEnabled;
            set => Set(ref _forwardedSoundOutEnabled, value, nameof(ForwardedSoundOutEnabled));
        }

        /// <summary>
        /// The system's master volume, whose mute silences the player too.
        /// </summary>
        public MasterSound MasterSoundControl { get; } = new MasterSound();

        private bool _videoPlayerMuted;

        public bool VideoPlayerMuted
        {
            get => _videoPlayerMuted;
            set
            {
                _videoPlayerMuted = value;
                RaiseVideoPlayerSoundInChangeEvents();
            }
        }

        public bool VideoPlayerSoundIsTurnedOn => !VideoPlayerMuted && !MasterSoundControl.Muted;
        public bool VideoPlayerSoundIsTurnedOff => !VideoPlayerSoundIsTurnedOn;

        public event EventHandler VideoPlayerSoundInChanged;

        public void RaiseVideoPlayerSoundInChangeEvents() => VideoPlayerSoundInChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// A viewer session starts with the remote side's sound on or off, as the settings say.
        /// </summary>
        public void OnSessionStart(bool soundOutEnabled) => RecordedSoundOutEnabled = soundOutEnabled;

        /// <summary>
        /// Stops playing what the remote sides send: their streams are disconnected and dropped.
        /// </summary>
        public void StopSoundOut()
        {
            foreach (var key in _soundItems.Keys)
                RemoveSoundItem(key);
        }

        /// <summary>
        /// The microphone's sound goes to the remote sides.
        /// </summary>
        public bool SoundInEnabled { get; set; } = true;

        public string GetDevicesInfo() => $"Audio: {(Enabled ? "enabled" : "disabled")}, no audio devices (stand-in), {_soundItems.Count} sound streams";

        public void Terminate()
        {
            StopSoundOut();
            SoundInEnabled = false;
        }

        public void AddSoundItem(ISoundItem soundItem)
        {
            _soundItems[soundItem.Key] = soundItem;
        }

        public void RemoveSoundItem(string soundKey)
        {
            if (_soundItems.TryRemove(soundKey, out var item))
                item.Disconnect();
        }

        public void UpdateExternalAudioParameters(string soundKey, RaAudioParameters parameters)
        {
            if (_soundItems.TryGetValue(soundKey, out var item))
                item.UpdateExternalAudioParameters(parameters);
        }

        public void SetForwardedSoundOutEnabled(bool value) => ForwardedSoundOutEnabled = value;

        public void Connect()
        {
            foreach (var item in _soundItems.Values)
                item.Connect();
        }

        public void Disconnect()
        {
            foreach (var item in _soundItems.Values)
                item.Disconnect();
        }

        public void SendData(byte[] data)
        {
        }

        public class MasterSound
        {
            public bool Muted { get; set; }
        }

        private void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Stand-in for the app's echo and noise processing of the microphone (RaDsp), which needs the
    /// Windows audio pipeline: Init marks it ready; it processes nothing.
    /// </summary>
    public class RaDsp
    {
        public static RaDsp Instance { get; } = new RaDsp();

        public bool Initialized { get; private set; }

        public void Init() => Initialized = true;
    }
}
