using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using GalroLio.Common;
using GalroLio.Video;
using GalroLio.Wpf.Properties;
using GalroLio.WinApi;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation]
    public class VideoPlayerWindowVM : DisplaySessionWindowVMBase, IVideoPlayerGui, IVolumeControl
    {
        private const string ClsName = "VideoPlayerWindowVM";
        [Obfuscation]
        public enum AnimationToolBar
        {
            None,
            Open,
            Close,
            OpenInstantly
        }
        private readonly VideoPlayerControl _videoPlayer;
        
        /// <summary>
        /// When set before the window loads, this file is played directly and the file dialog is
        /// skipped.
        /// </summary>
        public string PredefinedVideoFileName = string.Empty;

        public VideoPlayerWindowVM() : base(ClsName)
        {
            try
            {
                FullScreenCommand = new CustomCommand(
                    parameters => 
                    {
                        SetFullScreenModeVideo(!FullScreenMode); 
                    });

                // Must be created before Muted is assigned, because the Muted setter calls
                // _videoPlayer.SetMuted.
                _videoPlayer = new VideoPlayerControl(this);
                
                Muted = RaConfig.Instance.VideoConfig.PlayerMuted;
                
                // RaAudio is a singleton, so this handler is removed in Closing; otherwise the
                // window's view model would stay referenced after close.
                RaAudio.Instance.VideoPlayerSoundInChanged += VideoPlayerSoundInChanged;

                SetCommands();
            }
            catch (Exception ex)
            { 
                Logger.Error(ClsName + ".Ctor", ex); 
            }
        }

        /// <summary>
        /// The mode changes first so both checks read the new FullScreenMode. Leaving full screen
        /// stops a running close animation, and a toolbar left closed outside full screen is
        /// reopened instantly.
        /// </summary>
        public void SetFullScreenModeVideo(bool newValue)
        {
            SetFullScreenMode(newValue);
            CheckValidStateAnimationBefore();
            CheckValidStateAnimationAfter();
        }

        #region // IVideoPlayerGui
        public override void OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SetTitle();
                OnLoaded((Window) sender, this);
                
                // Runs off the UI thread so the window finishes loading before the dialog or
                // decoding starts. PlayFile marshals its message box back to the UI thread itself.
                Task.Run(() =>
                {
                    if (string.IsNullOrEmpty(PredefinedVideoFileName))
                    {
                        SelectFile(null);
                    }
                    else
                    {
                        PlayFile(PredefinedVideoFileName);
                    }
                });
            }
            catch (Exception ex)
            { 
                Logger.Error(ClsName + ".OnLoaded", ex); 
            }
        }

        public override void Closing(object sender, CancelEventArgs e)
        {
            try
            {
                base.Closing(sender, e);

                Terminate();
                OnClosing();

                // The mute state is written back so the next player window starts with it (see the
                // constructor).
                RaConfig.Instance.VideoConfig.PlayerMuted = Muted;
                RaConfig.Instance.Save();
                RaAudio.Instance.VideoPlayerSoundInChanged -= VideoPlayerSoundInChanged;
            }
            catch (Exception ex)
            { 
                Logger.Error(ClsName + ".Closing", ex); 
            }
        }

        protected override void OnSetImage(int monitorIndex) { }

        protected override bool MonitorIndexMatches(int monitorIndex) => true;

        [Obfuscation(Exclude = false)]
        public void SetSourceConfig(bool restartRequired)
        {
            // Images are cleared only when the source change needs a restart.
            if (restartRequired)
            {
                ClearImages();
            }
        }

        private TimeCode _timeCode = null;
        [Obfuscation(Exclude = false)]
        public void SetTimeCode(TimeCode timeCode)
        {
            try
            {
                _timeCode = timeCode;
          
                PlaybackTimeCodeFormatted = _timeCode.ToString();
                // Zero duration yields 0 instead of dividing by zero, and the result is capped at
                // 100. Example: 120 s duration, 30000 ms timecode gives 30000*100/120000 = 25.
                PlaybackPercentage = (_durationSeconds == 0) ? 0 :
                    Math.Min(100, (int)(_timeCode.Ms * 100 / (_durationSeconds * 1000)));
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.SetTimeCode", ex);
            }
        }

        [Obfuscation(Exclude = false)]
        public void SetPlaybackInProgress(bool value)
        {
            PlaybackInProgress = value;
        }
        #endregion

        private void SetTitle()
        {
            string title = string.Format(Resources.strVideoPlayerTitle,
                RaConfigStatic.ProductDisplayName);

            if (_fileIsOpened)
            {
                title += ": " + _fileName;
            }

            Title = title;
        }

        private bool _fileIsOpened = false;
        public bool FileIsOpened
        {
            get => _fileIsOpened;
            set
            {
                _fileIsOpened = value;
                // Closing a file also resets duration and name, so the slider and title do not
                // keep the previous file's values.
                if (!value)
                {
                    DurationSeconds = 0;
                    DurationFormatted = string.Empty;
                    FileName = string.Empty;
                }
                OnPropertyChanged(nameof(FileIsOpened));
                // The button visibilities depend on FileIsOpened, so they are raised here too.
                OnPropertyChanged(nameof(PlaybackCommandVisibility));
                OnPropertyChanged(nameof(PauseCommandVisibility));
                SetTitle();
            }
        }

        private bool _fileImageIsOpened = false;
        public bool FileImageIsOpened
        {
            get => _fileImageIsOpened;
            set
            {
                _fileImageIsOpened = value;
                OnPropertyChanged(nameof(FileImageIsOpened));
            }
        }

        private bool _playbackInProgress;
        public bool PlaybackInProgress
        {
            get => _playbackInProgress;
            set
            {
                // Notifications fire only on an actual change; the three visibilities are derived
                // from this flag.
                if (_playbackInProgress != value)
                {
                    _playbackInProgress = value;
                    OnPropertyChanged(nameof(PlaybackInProgress));
                    OnPropertyChanged(nameof(PlaybackCommandVisibility));
                    OnPropertyChanged(nameof(PauseCommandVisibility));
                    OnPropertyChanged(nameof(PlaybackVisibility));
                }
            }
        }

#region // Sound handling
        public bool SoundInIsTurnedOn => RaAudio.Instance.VideoPlayerSoundIsTurnedOn;
        public bool SoundInIsTurnedOff => RaAudio.Instance.VideoPlayerSoundIsTurnedOff;
        public void TurnOnSoundIn()
        {
            // The master control is unmuted as well, otherwise the player would be unmuted while
            // the master still kept it silent.
            RaAudio.Instance.MasterSoundControl.Muted = false;
            Muted = false;
            RaAudio.Instance.RaiseVideoPlayerSoundInChangeEvents();
        }
        public void TurnOffSoundIn()
        {
            Muted = true;
            RaAudio.Instance.RaiseVideoPlayerSoundInChangeEvents();
        }
        private void VideoPlayerSoundInChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(SoundInIsTurnedOn));
            OnPropertyChanged(nameof(SoundInIsTurnedOff));
        }
        public void ToggleSoundIn()
        {
            // Decides from the RaAudio state, not from the local Muted field.
            if (SoundInIsTurnedOff) TurnOnSoundIn();
            else TurnOffSoundIn();
        }
        public void ShowVolumeControl(object parameter) => MainMenuVM.Instance.ShowVolumeControl(parameter, this);

        private bool _muted = false;
        /// <summary>
        /// Keeps the local field, the RaAudio flag and the player control in step. The UI follows
        /// SoundInIsTurnedOn/Off, which are refreshed through RaiseVideoPlayerSoundInChangeEvents.
        /// </summary>
        public bool Muted
        {
            get => _muted;
            set
            {
                _muted = value;
                RaAudio.Instance.VideoPlayerMuted = value;
                _videoPlayer.SetMuted(_muted);
            }
        }
        /// <summary>
        /// The player's sound plays at the app's volume.
        /// </summary>
        public int Volume
        {
            get => RaAudio.Instance.Volume;
            set => RaAudio.Instance.Volume = value;
        }
#endregion // Sound handling

#region // Toolbox
        private string _fileName;
        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
                SetTitle();
            }
        }

        private long _durationSeconds;
        public long DurationSeconds
        {
            get => _durationSeconds;
            set
            {
                _durationSeconds = value;
                OnPropertyChanged(nameof(DurationSeconds));
                OnPropertyChanged(nameof(DurationMilliseconds));
            }
        }

        /// <summary>
        /// Example: 90 s gives 90000 ms.
        /// </summary>
        public long DurationMilliseconds => _durationSeconds * 1000;

        private string _durationFormatted;
        public string DurationFormatted
        {
            get => _durationFormatted;
            set
            {
                _durationFormatted = value;
                OnPropertyChanged(nameof(DurationFormatted));
            }
        }

        private string _playbackTimeCodeFormatted;
        public string PlaybackTimeCodeFormatted
        {
            get => _playbackTimeCodeFormatted;
            set
            {
                _playbackTimeCodeFormatted = value;
                OnPropertyChanged(nameof(PlaybackTimeCodeFormatted));
            }
        }

        /// <summary>
        /// Starts at -1 so the first SetTimeCode, which gives 0, still differs and raises a change.
        /// </summary>
        private int _playbackPercentage = -1;
        public int PlaybackPercentage
        {
            get => _playbackPercentage;
            set
            {
                if (_playbackPercentage != value)
                {
                    _playbackPercentage = value;
                    OnPropertyChanged(nameof(PlaybackPercentage));
                    // PlaybackMilliseconds is re-raised only when the percentage changes, so
                    // bindings to it update in whole-percent steps.
                    OnPropertyChanged(nameof(PlaybackMilliseconds));
                }
            }
        }        
        
        public long PlaybackMilliseconds
        {
            get => (_timeCode != null) ? _timeCode.Ms : 0;
            set => SetPlaybackMilliseconds(value);
        }
        
        private void SetPlaybackMilliseconds(long ms)
        {
            try
            {
                ValidatePlaybackMilliseconds(ref ms);
                
                // While dragging or paused, only the position moves. During playback, play resumes
                // from the new position.
                if (SliderDragInProgress || !PlaybackInProgress)
                {
                    _videoPlayer.SetCurrentTimeCode(new TimeCode(ms));
                }
                else
                {
                    _videoPlayer.PlayFrom(new TimeCode(ms));
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.SetPlaybackMilliseconds", ex);
            }
        }

        private void ValidatePlaybackMilliseconds(ref long ms)
        {
            // Example: with a 60 s duration, 65000 becomes 60000 and -200 becomes 0.
            if (ms < 1) ms = 0;
            if (ms > DurationMilliseconds) ms = DurationMilliseconds;
        }

        public bool PlaybackCommandVisibility => FileIsOpened && !PlaybackInProgress;
        public bool PauseCommandVisibility => FileIsOpened && PlaybackInProgress;
        /// <summary>
        /// True whenever the pause button is hidden, including when no file is open.
        /// </summary>
        public bool PlaybackVisibility => !PauseCommandVisibility;

        private bool _sliderDragInProgress = false;
        public bool SliderDragInProgress
        {
            get => _sliderDragInProgress;
            set
            {
                if (_sliderDragInProgress != value)
                {
                    _sliderDragInProgress = value;
                    SetSliderDragInProgress();
                }
            }
        }
        /// <summary>
        /// Records whether playback was running when the drag began, so playback resumes after the
        /// drag only in that case.
        /// </summary>
        private bool _pausedOnStartSliderDrag = false;
        private void SetSliderDragInProgress()
        {
            try
            {
                if (_sliderDragInProgress)
                {
                    _pausedOnStartSliderDrag = PlaybackInProgress;
                    if (_pausedOnStartSliderDrag)
                    {
                        Pause(null);
                        _pausedOnStartSliderDrag = true;
                    }
                }
                else
                {
                    if (_pausedOnStartSliderDrag)
                    {
                        PlayFromTimeCode(null);
                    }

                    // Reset so the next drag starts without a stale value.
                    _pausedOnStartSliderDrag = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.SetSliderDragInProgress", ex);
            }
        }
#endregion // Toolbox

#region // Commands
        public ICommand SelectFileCommand { get; protected set; }
        public ICommand PlayCommand { get; protected set; }
        public ICommand PlayFromPercentageCommand { get; protected set; }
        public ICommand PauseCommand { get; protected set; }
        public ICommand ShowVolumeControlCommand { get; protected set; }
        public ICommand MoveBackwardCommand { get; protected set; }
        public ICommand MoveForwardCommand { get; protected set; }
        public ICommand CloseWindowCommand { get; protected set; }
        
        private void SetCommands()
        {
            SelectFileCommand = new CustomCommand(SelectFile);

            PlayCommand = new CustomCommand(
                emptyObject => { PlayFromTimeCode(null); });

            PlayFromPercentageCommand = new CustomCommand(PlayFromPercentage);
            PauseCommand = new CustomCommand(Pause);
            ShowVolumeControlCommand = new CustomCommand(ShowVolumeControl);
            
            MoveBackwardCommand = new CustomCommand(MoveBackward);
            MoveForwardCommand = new CustomCommand(MoveForward);
            CloseWindowCommand = new CustomCommand(CloseWindow);
        }
#endregion // Commands
        
#region // Commands implementation
        public void SelectFile(object emptyObject)
        {
            // Playback is paused before the modal dialog opens.
            Pause(null);

            try
            {
                var selectedFileName = string.Empty;

                var dialogParameters = new WinApiDialogs.CommonDialogParameters
                {
                    HWndOwner = this.Handle,
                    DialogTitle = Resources.strVideoPlayerSelectFileDialog_Title,
                    InitialDir = RaConfig.Instance.VideoConfig.PlayerFilesRecentDirectory,
                    Filter = "session record files(*.ras;*.html;*.pls;*.webm)|*.ras;*.html;*.pls;*.webm|",
                    Flags = WinApiDialogs.OpenFileDialogDefaultFlags()
                };

                bool dialogResult = WinApiDialogs.OpenFileDialog(dialogParameters);

                if (dialogResult)
                {
                    // The directory is remembered only when the dialog is confirmed.
                    RaConfig.Instance.VideoConfig.PlayerFilesRecentDirectory = dialogParameters.SelectedDir;
                    RaConfig.Instance.Save();
                    selectedFileName = dialogParameters.FirstSelectedFullFileName;
                }
                
                // On cancel the name stays empty and PlayFile returns before Terminate, so the
                // current file stays loaded but paused.
                PlayFile(selectedFileName);
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".SelectFile", ex);
                Terminate();
            }
        }

        private void PlayFile(string selectedFileName)
        {
            try
            {
                if (string.IsNullOrEmpty(selectedFileName)) return;

                // Runs before the extension check, so opening a file handled by the shell also
                // closes the current one.
                Terminate();

                var fileInfo = new FileInfo(selectedFileName);
                // Only .ras files use the built-in player. The other filter types (.html, .pls,
                // .webm) open in the shell's default application.
                if (!fileInfo.Extension.Equals(".ras"))
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = selectedFileName,
                        Verb = "open",
                        UseShellExecute = true
                    });
                    return;
                }

                VideoFileInfo videoFileInfo = _videoPlayer.Init(selectedFileName);
                DurationSeconds = videoFileInfo.DurationSeconds;
                DurationFormatted = videoFileInfo.DurationFormatted;
                
                // The position is reset to zero before the file is marked open, so the slider and
                // percentage start at the beginning.
                SetTimeCode(new TimeCode());
                FileName = selectedFileName;
                FileIsOpened = true;
                
                // Playback starts automatically only when the control reports a successful Init.
                if (_videoPlayer.Initialized())
                {
                    PlayFromTimeCode(null);
                }
            }
            catch (VideoFileOpenException ex)
            {
                // This path can run on the Task.Run thread from OnLoaded, so the message box is
                // shown on the UI thread.
                WpfHelper.InvokeMethod(() =>
                {
                    ShowMessageBox(new MessageBoxParameters
                    {
                        MessageText = ex.Message,
                        Caption = Title,
                        MessageBoxButton = MessageBoxButton.OK,
                        MessageBoxImage = MessageBoxImage.Warning,
                    });
                    Terminate();
                }, false);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.PlayFile", ex);
                Terminate();
            }
        }

        private void PlayFromPercentage(object percentageObject)
        {
            try
            {
                // Expects a boxed int. Anything else throws InvalidCastException, which is caught
                // and logged.
                var playFromPercentage = (int) percentageObject;
                
                // Example: 200 s at 25% gives 200*1000*25/100 = 50000 ms.
                var timeCode = new TimeCode(_durationSeconds * 1000 * playFromPercentage / 100);
                PlayFromTimeCode(timeCode);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.PlayFromThePercentage", ex);
            }
        }
        
        private void PlayFromTimeCode(TimeCode timeCode)
        {
            try
            {
                FileImageIsOpened = true;
                _videoPlayer.PlayFrom(timeCode);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.PlayFromTimeCode", ex);
            }
        }

        private void Pause(object emptyObject)
        {
            _videoPlayer.Pause();
        }
        
        public void TogglePlayPause()
        {
            // Does nothing when no file is open, since both visibility flags are false then.
            if (PlaybackCommandVisibility)
            {
                PlayFromTimeCode(null);
            }
            else if (PauseCommandVisibility)
            {
                Pause(null);
            }
        }

        private void MoveBackward(object emptyObject)
        {
            Move(false);
        }

        private void MoveForward(object emptyObject)
        {
            Move(true);
        }

        public void Move(bool isForward)
        {
            if (_timeCode == null) return;
            var timecode = new TimeCode(GetMsToMoveTo(isForward));
            // Same rule as SetPlaybackMilliseconds: when paused, only the position changes.
            if (!PlaybackInProgress)
            {
                _videoPlayer.SetCurrentTimeCode(timecode);
            }
            else
            {
                _videoPlayer.PlayFrom(timecode);
            }
        }

        private long GetMsToMoveTo(bool isForward)
        {
            long result;
            if (isForward)
            {
                result = _timeCode.Ms + MoveStepMs();
            }
            else
            {
                result = _timeCode.Ms - MoveStepMs();
            }
            
            // Clamped, so stepping past either end stops at 0 or at the duration.
            ValidatePlaybackMilliseconds(ref result);
            return result;
        }

        private int MoveStepMs()
        {
            // The step is 1% of the duration in ms, with a 5 s minimum. Example: 600 s gives 6000
            // ms, while 100 s gives 1000, raised to 5000.
            return Math.Max(5000, (int)DurationSeconds * 10);
        }
        
        private void CloseWindow(object emptyObject)
        {
            try { OwnerWindow.Close(); }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.CloseWindow", ex);
            }
        }
#endregion // commands implementation

         protected override int BackgroundColorConfigValue
        {
            get => RaConfig.Instance.PersonalizationConfig.VideoPlayerBackColor;
            set => RaConfig.Instance.PersonalizationConfig.VideoPlayerBackColor = value;
        }

        protected override void OnSystemClose()
        {
            CloseWindow(null);
        }

        /// <summary>
        /// Clearing FileIsOpened also resets duration, file name and title.
        /// </summary>
        private void Terminate()
        {
            _videoPlayer.Terminate();
            FileIsOpened = false;
            FileImageIsOpened = false;
        }

#region // Animation
        private AnimationToolBar _stateAnimationToolBox;
        private Storyboard _storyboardVideoToolBox;

        public override void AnimationToolBox(MouseEventArgs e)
        {
            try
            {
                // The toolbar animates only in full screen; otherwise mouse movement leaves it as
                // it is.
                if (FullScreenMode)
                {
                    bool isMouseEnter = HitTestToolBox(e);
                    BeginAnimationToolBox(isMouseEnter);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.AnimationToolbox", ex);
            }
        }

        /// <summary>
        /// isForceStart skips the full-screen check and discards any running state. isCheckState
        /// true forces a toggle. Otherwise the toolbar toggles only when the mouse disagrees with
        /// its state: entering while closed, or leaving while open.
        /// </summary>
        public void BeginAnimationToolBox(bool isMouseEnter, bool isForceStart = false, bool isCheckState = false)
        {
            if (!isForceStart && !FullScreenMode)
            {
                return;
            }

            if (isForceStart)
            {
                _stateAnimationToolBox = AnimationToolBar.None;
            }

            if (!isCheckState)
            {
                isCheckState = isMouseEnter ? !OpenToolbox : OpenToolbox;
            }
            if (isCheckState)
            {
                // A request is dropped while another storyboard runs, so two storyboards never
                // overlap.
                if (_stateAnimationToolBox != AnimationToolBar.None)
                {
                    return;
                }

                // Flipped before the storyboard starts, so hit-testing already uses the open
                // toolbar's bounds while it opens.
                OpenToolbox = !OpenToolbox;
                string sbName;
                AnimationToolBar stateAnimation;

                if (OpenToolbox & isForceStart)
                {
                    sbName = "SB_OpenToolInstantlyBar";
                    stateAnimation = AnimationToolBar.OpenInstantly;
                }
                else if (OpenToolbox)
                {
                    sbName = "SB_OpenToolBar";
                    stateAnimation = AnimationToolBar.Open;
                }
                else
                {
                    sbName = "SB_CloseToolBar";
                    stateAnimation = AnimationToolBar.Close;
                }

                // FindResource throws when the key is missing from the window resources.
                _storyboardVideoToolBox = (Storyboard)OwnerWindow.FindResource(sbName);
                SetAnimationToolbox(stateAnimation);
            }
        }

        private void SetAnimationToolbox(AnimationToolBar stateAnimation)
        {
            Grid toolbox = (Grid)OwnerWindow.FindName("toolbox");
            if (toolbox == null)
            {
                Logger.Error("VideoPlayerWindowVM.SetAnimationToolbox: toolbox not found");
                return;
            }

            DoubleAnimation da = null;
            // The storyboard's first child must be a DoubleAnimation; it is retargeted at the
            // "toolbox" grid.
            if ((_storyboardVideoToolBox != null) && (_storyboardVideoToolBox.Children.Count > 0))
            {
                da = _storyboardVideoToolBox.Children[0] as DoubleAnimation;
            }

            if (da == null)
            {
                Logger.Error("VideoPlayerWindowVM.SetAnimationToolbox: storyboard is empty");
                return;
            }

            Storyboard.SetTarget(da, toolbox);
            // The state is set only once the animation is about to begin. The early returns leave
            // it None, so later requests are not blocked.
            _stateAnimationToolBox = stateAnimation;
            // Removing first keeps one handler per storyboard when the same resource is started
            // again.
            _storyboardVideoToolBox.Completed -= CompletedAnimation; 
            _storyboardVideoToolBox.Completed += CompletedAnimation; 
            _storyboardVideoToolBox.Begin();
        }

        private void CompletedAnimation(object sender, EventArgs args)
        {
            _stateAnimationToolBox = AnimationToolBar.None;
            // Reopens the toolbar if full screen was left while this animation ran.
            CheckValidStateAnimationAfter();
        }

        private void CheckValidStateAnimationBefore()
        {
            // Leaving full screen during a close animation stops it and marks the toolbar open.
            if (!FullScreenMode && _stateAnimationToolBox == AnimationToolBar.Close)
            {
                ReturnBackAnimation();
            }
        }

        private void CheckValidStateAnimationAfter()
        {
            // Outside full screen the toolbar must be open, so it is forced open instantly.
            if (!OpenToolbox && !FullScreenMode)
            {
                BeginAnimationToolBox(false, true, true);
                // Cleared right away so a following request is not blocked until the instant
                // storyboard completes.
                _stateAnimationToolBox = AnimationToolBar.None;
            }
        }

        private void ReturnBackAnimation()
        {
            _storyboardVideoToolBox.Stop();
            _stateAnimationToolBox = AnimationToolBar.None;
            OpenToolbox = !FullScreenMode;
        }

        public void BeginAfterCloseAnimationToolBox()
        {
            // After a 1 s delay, the close request is marshalled to the UI thread. It has an
            // effect only in full screen with the toolbar open.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(1000);
                WpfHelper.InvokeMethod(() =>
                {
                    BeginAnimationToolBox(false);
                }, false);
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        protected override bool HitTestToolBox(MouseEventArgs e)
        {
            try
            {
                Rectangle boundingBox = (Rectangle) OwnerWindow.FindName("recToolBox");
                Grid toolbox = (Grid) OwnerWindow.FindName("toolbox");
                if ((boundingBox == null) || (toolbox == null))
                {
                    // Missing elements count as a miss.
                    return false;
                }

                var targetPosition = e.GetPosition(OwnerWindow);

                // While closed, the hit zone is the recToolBox rectangle; while open, it is the
                // toolbox itself. Both positions are relative to the window.
                Point locationPoint = !OpenToolbox
                    ? boundingBox.TranslatePoint(new Point(0.0, 0.0), OwnerWindow)
                    : toolbox.TranslatePoint(new Point(0.0, 0.0), OwnerWindow);
                double locationX = locationPoint.X;
                double locationY = locationPoint.Y;

                double boundingWidth, boundingHeight;
                if (!OpenToolbox)
                {
                    boundingWidth = boundingBox.ActualWidth;
                    boundingHeight = boundingBox.ActualHeight;
                }
                else
                {
                    boundingWidth = toolbox.ActualWidth;
                    boundingHeight = toolbox.ActualHeight;
                }

                var boundingBoxToolbox = new Rect(locationX, locationY, boundingWidth, boundingHeight);
                return boundingBoxToolbox.Contains(targetPosition);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.HitTestToolBox", ex);
                return false;
            }
        }
#endregion // Animation
    }
}
