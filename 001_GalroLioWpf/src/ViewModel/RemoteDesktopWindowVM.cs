/*
 * View model behind the remote desktop client window: it turns calls from the connection layer
 * into bindable properties, overlay screens and commands, and sends user actions back through an
 * events handler. Connection-layer calls such as SetImage, SetCursor, RefreshConnectionState and
 * EnterPassword usually move onto the UI thread with WpfHelper.InvokeMethod before changing any
 * state. User commands change the shared OutgoingConnection's ServerScreenConfig or the client
 * config, then ask the handler to send a config change; the server's reply comes back through
 * SetSourceConfig. SetConnection and SetEventsHandler must run before the window loads, because
 * many members use both objects without null checks. Blocking message boxes go through
 * ShowMessageBoxExt, which waits on a dialog controller until the box completes or is aborted, and
 * then reads the result from the parameters object.
 */
using GalroLio.Common;
using GalroLio.Wpf.Controls;
using GalroLio.Wpf.Controls.Options;
using GalroLio.Wpf.Dialogs;
using GalroLio.Wpf.Utils;
using GalroLio.Wpf.ViewModel.Options;
using GalroLio.Client;
using GalroLio.Server;
using GalroLio.WinApi;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using GalroLio.CommonHelpers;
using GalroLio.CorpServices;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public class RemoteDesktopWindowVM : RemoteDesktopWindowVMBase, IRemoteDesktopWindowInternal, IDisplay, ISessionRecordVmOwner
    {
        #region Construction

        /// <summary>
        /// Prefix for every log entry written here; it is also passed to the base constructor.
        /// </summary>
        private const string ClsName = "RemoteDesktopWindowVM";

        /// <summary>
        /// Holds the extra windows used in AllMonitorsOnMultipleWindows mode. Cursor, title,
        /// control-enabled state, redraw state, idle state and background colour changes for the
        /// main window are passed on to it as well.
        /// </summary>
        private readonly RemoteDesktopSubWindowItems _subWindowItems;

        /// <summary>
        /// Set to ManageLicense by the missing-pro-mode screen. ConditionalClose closes the window
        /// only when this value differs from Default.
        /// </summary>
        public OutConnDisplayTerminateArgs CloseArgs;

        /// <summary>
        /// Creates the helper UIs and binds every command. Exceptions are logged instead of thrown,
        /// so construction returns an instance even if a step failed.
        /// </summary>
        public RemoteDesktopWindowVM() : base(ClsName)
        {
            try
            {
                // Both helpers receive this view model. They are created before the commands so
                // that nothing bound later finds them null.
                _unattendedAccessDisconnectUi = new UnattendedAccessDisconnectUi(this);
                _serverInputControlUi = new ServerInputControlUi(this);

                ShowChatCommand = new CustomCommand(parameters => ShowChat());
                ConnectCommand = new CustomCommand(UserCredentialsForUnattendedAccessEntered);
                EnterExistingSessionCredentialsCommand = new CustomCommand(EnterExistingSessionCredentials);
                MissingProModeCommand = new CustomCommand(OnMissingProModeCommand);
                SendClientControlRequestCommand = new CustomCommand(SendClientControlRequest);
                ToggleClipboardSharingEnabledCommand = new CustomCommand(ToggleClipboardSharingEnabled);
                ToggleDragDropFilesEnabledCommand = new CustomCommand(ToggleDragDropFilesEnabled);
                ToggleDrawCursorCommand = new CustomCommand(ToggleDrawCursor);
                ToggleMonitorViewCommand = new CustomCommand(parameter => ToggleMonitorView());
                ToggleScreenResolutionCommand = new CustomCommand(ToggleScreenResolution);
                ConfigBitmapQualityCommand = new CustomCommand(ConfigBitmapQuality);
                // The command parameter must be a boxed BitmapQualityMode. The cast happens while
                // the command runs, before ToggleBitmapQuality's own try block.
                ToggleBitmapQualityCommand = new CustomCommand(mode => ToggleBitmapQuality((BitmapQualityMode)mode));
                ToggleDisableAeroCommand = new CustomCommand(ToggleDisableAero);
                ToggleDisableDesktopWallpaperCommand = new CustomCommand(ToggleDesktopWallpaper);
                ToggleForwardedSoundOutCommand = new CustomCommand(ToggleForwardedSoundOut);
                SendCtrlAltDelCommand = new CustomCommand(SendCtrlAltDel);
                SendWinPasswordCommand = new CustomCommand(SendWinPassword);
                ShowConnectionInfoCommand = new CustomCommand(ShowConnectionInfo);
                PasswordEnteredCommand = new CustomCommand(PasswordEntered);
                TextParameterEnterCommand = new CustomCommand(TextParameterEntered);
                ChangeUaDisconnectModeCommand = new CustomCommand(ChangeUaDisconnectMode);
                OnRemoteUpdateRequiredCommand = new CustomCommand(OnRemoteUpdateRequired);
                ChangeBackgroundColorCommand = new CustomCommand(parameters => ChangeBackgroundColor());
                ResetPersonalizationCommand = new CustomCommand(parameters => ResetPersonalization());
                // Marks the session as ended by the user before closing the owner window. This
                // lets the connection layer tell a user close apart from a lost connection, and it
                // is why every close path in this class runs through this command.
                CloseWindowCommand = new CustomCommand(parameters =>
                {
                    try
                    {
                        _outgoingConnection.SessionTerminatedManually = true;
                        OwnerWindow.Close();
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"{ClsName}.CloseWindowCommand", e);
                    }
                });

                // Created last because RemoteDesktopSubWindowItems takes this view model, and the
                // commands above must already exist by then.
                _subWindowItems = new RemoteDesktopSubWindowItems(this);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.Ctor", e);
            }
        }
        #endregion

        #region IDisplay

        /// <summary>
        /// Set through SetEventsHandler. Several callers dereference it without a null check
        /// (SendClientControlRequest, SendCtrlAltDel, the switch-roles calls,
        /// InitManageConnectionsMenu), so it has to be set before those paths can run.
        /// </summary>
        public IDisplayEventsHandler _eventsHandler;

        /// <summary>
        /// Created on the first SetCursor call, with a source format that then stays fixed for the
        /// life of the window. Closing disposes it.
        /// </summary>
        private CursorDecoding _cursorDecoding;

        /// <summary>
        /// Assigned by SetConnection. Most members read it directly, so it must be non-null before
        /// the window loads or receives display calls.
        /// </summary>
        private OutgoingConnection _outgoingConnection;

		private bool _commandLinePanelVisible;

        /// <summary>
        /// An empty string means the remote image is on screen. Any other text is a status overlay
        /// that hides the image.
        /// </summary>
        private string _outgoingConnectionStateInfoString = string.Empty;

        /// <summary>
        /// Changing the status text recomputes every flag that depends on it: progress bar, image
        /// and command-line panel visibility, command enablement, and full-screen mode.
        /// </summary>
        public string OutgoingConnectionStateInfoString
        {
            get
            {
				return _outgoingConnectionStateInfoString;
            }
            set
            {
                // The old visibility is captured first so the setter can detect the moment the
                // image goes from hidden to visible.
                bool wasImageVisible = ImageIsVisible;

				_outgoingConnectionStateInfoString = value;
                OnPropertyChanged(nameof(OutgoingConnectionStateInfoString));

                // The progress bar is Hidden whenever a connection exists and is not Disconnected.
                // It is Visible when no connection is set or the connection is Disconnected.
                ProgressBarVisibility = _outgoingConnection != null && _outgoingConnection.State != SioState.Disconnected
					? Visibility.Hidden
					: Visibility.Visible;

                OnPropertyChanged(nameof(ImageIsVisible));

                InitCommandLinePanelVisibility();
				OnPropertyChanged(nameof(ToggleBitmapQualityCommandEnabled));
				OnPropertyChanged(nameof(ToggleBitmapSizeCommandEnabled));
				OnPropertyChanged(nameof(ManageConnectionsCommandEnabled));

                // Any status text takes the window out of full screen. Full screen is restored
                // from config only on the hidden-to-visible change, so later empty assignments
                // while the image is already visible do not override a full-screen toggle made by
                // the user.
                if (!string.IsNullOrEmpty(value))
                {
                    if (FullScreenMode)
                    {
                        SetFullScreenMode(false);
					}
				}
                else if (ImageIsVisible && !wasImageVisible)
                {
                    SetFullScreenMode(RaConfig.Instance.ClientConfig.FullScreenMode);
                    // ConditionalOfferVdd is also called from SetScreenState.
                    ConditionalOfferVdd();
                }
            }
        }

        /// <summary>
        /// True only when no status text is shown and the connection is not in command-line mode.
        /// For example, status "" with CommandLineMode set gives false, and the command-line panel
        /// is shown instead.
        /// </summary>
        public bool ImageIsVisible
        {
            get
            {
                bool visible = string.IsNullOrEmpty(OutgoingConnectionStateInfoString);

                if (visible && _outgoingConnection != null)
                {
                    visible = !_outgoingConnection.Unattended.CommandLineMode.IsSet;
				}

                return visible;
            }
        }

		/// <summary>
		/// The panel is visible exactly when there is no status text, a connection exists and
		/// command-line mode is set; with a connection this is the opposite of ImageIsVisible. It
		/// uses the _commandLineVm backing field, which is created by the CommandLineVM getter.
		/// </summary>
		private void InitCommandLinePanelVisibility()
		{
            bool visible = string.IsNullOrEmpty(OutgoingConnectionStateInfoString) && _outgoingConnection != null && _outgoingConnection.Unattended.CommandLineMode.IsSet;

			CommandLinePanelIsVisible = visible;

            if (visible)
            {
                _commandLineVm.SetLayout();
				_commandLineVm.SetFocus();
			}
		}

		public bool CommandLinePanelIsVisible
		{
			get
			{
				return _commandLinePanelVisible;
			}
			set
			{
				_commandLinePanelVisible = value;
				OnPropertyChanged(nameof(CommandLinePanelIsVisible));
			}
		}


		private Visibility _progressBarVisibility;

        /// <summary>
        /// Set only by the OutgoingConnectionStateInfoString setter.
        /// </summary>
        public Visibility ProgressBarVisibility
        {
            get
            {
                return _progressBarVisibility;
            }
            set
            {
                _progressBarVisibility = value;
                OnPropertyChanged(nameof(ProgressBarVisibility));
            }
        }

        /// <summary>
        /// With no connection ServerFeatureSupported returns its default of true, so chat counts as
        /// supported until a server says otherwise.
        /// </summary>
        public bool ChatIsNotSupported => !ServerFeatureSupported(VersionFeatures.Chat, true);

        /// <summary>
        /// False without a connection. It becomes true only when the server's version info reports
        /// Sound as 0.
        /// </summary>
        public bool SoundIsNotSupported => _outgoingConnection != null && _outgoingConnection.ServerIdentity.VersionInfo.Sound == 0;

        /// <summary>
        /// Builds the chat id from the server credential id and the invitation's meeting id, then
        /// asks the handler to show or close that chat. Closing passes closeChat = true. Failures,
        /// such as a missing handler, are logged.
        /// </summary>
        private void ShowChat(bool closeChat = false)
        {
            try
            {
                var request = new ShowChatRequestEventArgs { CloseChat = closeChat, ChatId = RaChatId.Encode(_outgoingConnection.ServerIdentity.Credentials.Id, _outgoingConnection.Invitation.MeetingId) };
                _eventsHandler.OnShowOrCloseChatRequest(request);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ShowChat", e);
            }
        }

        /// <summary>
        /// Taken from the invitation in SetConnection. It turns off monitor toggling, bitmap
        /// quality and size toggles, connection management and the server version check, and it
        /// changes how the connection list is built.
        /// </summary>
        private bool _isMeetingMode;

        public bool IsMeetingMode
        {
            get
            {
                return _isMeetingMode;
            }
            set
            {
                _isMeetingMode = value;
                OnPropertyChanged(nameof(IsMeetingMode));
            }
        }

        public ICommand ShowChatCommand { get; protected set; }
        public ICommand ConnectCommand { get; protected set; }
        public ICommand EnterExistingSessionCredentialsCommand { get; protected set; }
        public ICommand MissingProModeCommand { get; protected set; }
        public ICommand SendClientControlRequestCommand { get; protected set; }
        public ICommand ToggleClipboardSharingEnabledCommand { get; protected set; }
		public ICommand ToggleDragDropFilesEnabledCommand { get; protected set; }
		public ICommand ToggleDrawCursorCommand{ get; protected set; }
        public ICommand ConfigBitmapQualityCommand { get; protected set; }
        public ICommand ToggleBitmapQualityCommand { get; protected set; }
        public ICommand ToggleBitmapSizeCommand { get; protected set; }
        public ICommand ToggleDisableAeroCommand { get; protected set; }
        public ICommand ToggleDisableDesktopWallpaperCommand { get; protected set; }
        public ICommand ToggleForwardedSoundOutCommand { get; protected set; }
        public ICommand SendCtrlAltDelCommand { get; protected set; }
        public ICommand SendWinPasswordCommand { get; protected set; }
        public ICommand ShowConnectionInfoCommand { get; protected set; }
        public ICommand PasswordEnteredCommand { get; protected set; }
        public ICommand TextParameterEnterCommand { get; protected set; }
        public ICommand ChangeUaDisconnectModeCommand { get; protected set; }
        public ICommand OnRemoteUpdateRequiredCommand { get; protected set; }

        /// <summary>
        /// Rebuilt in place by OnAlienConnectionsList. It also supplies the previous sound states
        /// that are carried over to the new entries.
        /// </summary>
        private AlienConnectionInfoVMCollection _alienConnections = new AlienConnectionInfoVMCollection();

        /// <summary>
        /// Tracks the open dialogs of this window, keyed by DialogControllerClientId and a dialog
        /// id. Each entry is removed once its dialog has completed.
        /// </summary>
        private readonly ConfirmationDialogControllers _dialogControllers = new ConfirmationDialogControllers();

        /// <summary>
        /// Key under which the base class stores this window's location and size, as enabled by the
        /// two overrides below.
        /// </summary>
        public override string WindowConfigName => "RemoteDesktopWindow";
        public override bool SaveWindowLocation => true;
        public override bool SaveWindowSize => true;

        /// <summary>
        /// Prepares the window before the first frame arrives, then checks for a local update in
        /// the background.
        /// </summary>
        public override void OnLoaded(object sender, RoutedEventArgs e)
        {
            string procName = $"{ClsName}.OnLoaded";
            try
            {
                SetTitle();
                // The placeholder status keeps the image hidden until OnSetImage clears it.
                // Clearing it is the hidden-to-visible change that restores the configured
                // full-screen mode.
                OutgoingConnectionStateInfoString = "...";

                ImageStretchEnabled = RaConfig.Instance.ClientConfig.ImageStretchEnabled;

                OnLoaded((Window)sender, this);

                // CheckForUpdate runs on a worker thread, and UpdateRequired is set back on the UI
                // thread. The continuation runs whatever the outcome but logs only when the task
                // faulted, using the first inner exception of the aggregate.
                Task.Run(() =>
                {
                    var checkResult = AppInstaller.CheckForUpdate();
                    if (checkResult.UpdateRequired && checkResult.UpdateEnabled())
                    {
                        WpfHelper.InvokeMethod(() =>
                        {
                            UpdateRequired = true;
                        }, false);
                    }
                }).ContinueWith(t =>
                {
                    if (t.Exception != null)
                    {
                        Logger.Error($"{procName}.T", t.Exception.InnerException);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Error(procName, ex);
            }
        }

        /// <summary>
        /// Teardown runs in order: cursor and decoder first, then base closing and saving the
        /// location, then connection-bound state (recording, sub-windows, dialogs), then chat,
        /// notifications, the disconnect UI and audio. Any exception stops the remaining steps and
        /// is logged.
        /// </summary>
        public override void Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                OwnerWindow.Cursor = Cursors.Arrow;
                _cursorDecoding?.Dispose();

                base.Closing(sender, e);
                OwnerWindow.SaveWindowLocation(this);

                OnCloseConnection();
                _subWindowItems.CloseAll();

                OnClosing();
                // Asks the handler to close the chat that belongs to this server and meeting.
                ShowChat(true);
                NotificationWindow.CloseAll();
                _unattendedAccessDisconnectUi.OnClosing();
                StopAudioDevicesControl();

                RaAudio.Instance.StopSoundOut();
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.Closing", ex);
            }
        }

        /// <summary>
        /// Leaving the secure desktop runs the version check again, because CheckServerVersion
        /// returns without setting its once-only flag while IsOnSecureDesktop is true.
        /// </summary>
        protected override void OnSecureDesktopUpdated(bool newValue)
		{
			if (!newValue)
			{
				CheckServerVersion();
			}
		}

		/// <summary>
		/// The window closes at once unless the session is drawing and the close warning is
		/// enabled. Otherwise the user confirms first.
		/// </summary>
		protected override void OnSystemClose()
		{
            if (_outgoingConnection.State != SioState.Draw || !RaConfig.Instance.AppFeaturesConfig.ClientWindowSysCloseWarning)
            {
                CloseWindowCommand.Execute(null);
                return;
			}

            MessageBoxParameters mbParameters = new MessageBoxParameters { MessageText = Properties.Resources.strClientDisconnectConfirmation, MessageBoxButton = MessageBoxButton.OKCancel, MessageBoxImage = MessageBoxImage.Warning, DoNotShowInFutureText = Properties.Resources.strDoNotShowWarningInFuture };
            ShowMessageBoxExt(mbParameters, "SysClose");

            // The do-not-show choice is saved even when the user then clicks Cancel, so the
            // warning stays off from then on.
            if (mbParameters.DoNotShowInFuture)
            {
                RaConfig.Instance.AppFeaturesConfig.ClientWindowSysCloseWarning = false;
                RaConfig.Instance.Save();
            }

            if (mbParameters.MessageBoxResult == MessageBoxResult.OK)
            {
                CloseWindowCommand.Execute(null);
            }
        }

        /// <summary>
        /// Shared by Closing and by unexpected disconnects: it stops automatic session recording,
        /// closes the sub-windows and passes an empty list to AbortDead on the dialog controllers.
        /// </summary>
        private void OnCloseConnection()
        {
            SessionRecordVM.AutoToggleSessionRecording(false);
            _subWindowItems.CloseAll();
            _dialogControllers.AbortDead(new List<string>());
		}

		/// <summary>
		/// With one active monitor every index counts as the main window's. Otherwise an index
		/// matches when it equals the first active monitor, or when the mode is
		/// AllMonitorsOnMultipleWindows.
		/// </summary>
		protected override bool MonitorIndexMatches(int monitorIndex)
		{
			if (_outgoingConnection.ServerScreenConfig.ActiveMonitors.Count == 1)
			{
				return true;
			}

			return _outgoingConnection.ServerScreenConfig.ActiveMonitors[0].Index == monitorIndex || _outgoingConnection.ServerScreenConfig.MultiMonitorMode == MultiMonitorMode.AllMonitorsOnMultipleWindows;
		}

        /// <summary>
        /// Falls back to 0 when there is no connection, no screen config or no active monitor.
        /// Otherwise it returns the first active monitor's index, which is the one the main window
        /// shows.
        /// </summary>
        protected override int ActiveMonitorIndex()
        {
            if (_outgoingConnection == null || _outgoingConnection.ServerScreenConfig == null || _outgoingConnection.ServerScreenConfig.ActiveMonitors.Count == 0)
			{
				return 0;
			}

            return _outgoingConnection.ServerScreenConfig.ActiveMonitors[0].Index;
        }

        /// <summary>
        /// True also when there is no connection or only one active monitor. The result is inverted
        /// from the mode name: it is false only in AllMonitorsOnMultipleWindows mode with several monitors.
        /// </summary>
        protected override bool GetIsOneMonitorPerWindow()
        {
            if (_outgoingConnection == null || _outgoingConnection.ServerScreenConfig == null || _outgoingConnection.ServerScreenConfig.ActiveMonitors.Count <= 1)
            {
                return true;
            }

            return !(_outgoingConnection.ServerScreenConfig.MultiMonitorMode == MultiMonitorMode.AllMonitorsOnMultipleWindows);
        }

        /// <summary>
        /// Null until the SelectMonitor getter has created the helper. SetMonitorsConfig goes
        /// through that getter, so the list exists after the first SetSourceConfig.
        /// </summary>
        protected override System.Collections.ObjectModel.ObservableCollection<MonitorParameters> Monitors
        {
            get { return _selectMonitorHelper?.Monitors; }
        }


        /// <summary>
        /// A frame goes to the base window when MonitorIndexMatches accepts its index. Otherwise,
        /// if the index is an active monitor in multi-window mode, it goes to the sub-window items.
        /// Any other index is dropped.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetImage(int monitorIndex, IntPtr hBitmap)
        {
            if (MonitorIndexMatches(monitorIndex))
            {
                base.SetImage(monitorIndex, hBitmap);
            }
            else if (MonitorIndexIsInSubWindow(monitorIndex))
            {
                _subWindowItems.SetImage(monitorIndex, hBitmap);
            }
        }

        /// <summary>
        /// Uses the same routing as SetImage. On the sub-window path the window for that monitor is
        /// shown before its size is set.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetImageSize(int monitorIndex, BitmapSizeMode bitmapSizeMode, System.Drawing.Size size)
        {
            if (MonitorIndexMatches(monitorIndex))
            {
                base.SetImageSize(monitorIndex, bitmapSizeMode, size);
            }
            else if (MonitorIndexIsInSubWindow(monitorIndex))
            {
                _subWindowItems.Show(monitorIndex);
                _subWindowItems.SetImageSize(monitorIndex, bitmapSizeMode, size);
            }
        }

        /// <summary>
        /// True when the index is one of the active monitors and the multi-monitor mode puts each
        /// monitor in its own window.
        /// </summary>
        private bool MonitorIndexIsInSubWindow(int monitorIndex)
        {
	        return _outgoingConnection.ServerScreenConfig.GetActiveMonitorIndexes().Contains(monitorIndex)
		       && _outgoingConnection.ServerScreenConfig.MultiMonitorMode == MultiMonitorMode.AllMonitorsOnMultipleWindows;
        }
        /// <summary>
        /// The first frame clears the status text, which shows the image and restores full screen.
        /// It also ends the redraw-in-progress state set by config changes and starts automatic
        /// session recording.
        /// </summary>
        protected override void OnSetImage(int monitorIndex)
        {
            OutgoingConnectionStateInfoString = string.Empty;
            SetServerRedrawInProgress(false);
            SessionRecordVM.AutoToggleSessionRecording(true);
        }

        /// <summary>
        /// Changes are passed to the sub-windows only when the value actually changes, so repeated
        /// frames do not update them again.
        /// </summary>
        private void SetServerRedrawInProgress(bool value)
        {
            if (IsServerRedrawInProgress != value)
            {
                IsServerRedrawInProgress = value;
                _subWindowItems.SetServerRedrawInProgress(value);
            }
        }

		protected override OutgoingConnection OutgoingConnection
		{
			get { return _outgoingConnection; }
		}

        /// <summary>
        /// Input is forwarded to the handler, or dropped while no handler is set.
        /// </summary>
        protected override void OnKeyboardEvent(List<KeyboardBriefInput> keyboardBriefInputs)
        {
	        _eventsHandler?.OnKeyboardEvent(keyboardBriefInputs);
        }

        protected override void OnMouseEvent(int monitorIndex, List<MouseBriefInput> mouseBriefInputs)
        {
	        _eventsHandler?.OnMouseEvent(monitorIndex, mouseBriefInputs);
        }


        public override void OnFilesDropEvent(int monitorIndex, WinApiCommon.PointApi mousePoint, string filesInfo)
		{
            _eventsHandler?.OnFilesDropEvent(monitorIndex, mousePoint, filesInfo);
        }

        /// <summary>
        /// The connection layer asks this before it pushes display updates. SetCursor and
        /// DisplayConnectionState also ignore calls until the window is shown.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public bool Ready()
        {
            return Shown;
        }

        /// <summary>
        /// Runs on the UI thread. It does nothing before the window is shown or while control is
        /// disabled.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetCursor(Common.Screen.CursorInfo cursorInfo)
        {
            WpfHelper.InvokeMethod(() =>
            {
                if(!Shown)
                {
                    return;
                }
                if(!_outgoingConnection.ControlEnabled)
                {
                    return;
                }

                if (_cursorDecoding == null)
                {
                    // MacV2 and MacArmV2 servers send PNG cursors and all others send icons. The
                    // decoder is created once, so the format chosen for the first cursor is kept.
                    var sourceFormat = _outgoingConnection.ServerIdentity.SystemInfo.SystemId == RaSystemId.MacV2 ||
                                       _outgoingConnection.ServerIdentity.SystemInfo.SystemId == RaSystemId.MacArmV2
                        ? CursorDecoding.SourceFormat.Png
                        : CursorDecoding.SourceFormat.Icon;

                    _cursorDecoding = new CursorDecoding(sourceFormat);
                }

                // The decoded cursor is applied to the main window and the sub-windows. If
                // decoding fails, the error is logged and the previous cursor stays.
                try
                {
                    var wpfCursor = _cursorDecoding.DecodeToWpf(cursorInfo);
                    OwnerWindow.Cursor = wpfCursor;
                    _subWindowItems.SetCursor(wpfCursor);
                }
                catch (Exception ex)
                {
                    Logger.Error($"{ClsName}.SetCursor", ex);
                }
            }, false);
        }

        /// <summary>
        /// Must be the first call into this view model. It also sets meeting mode from the
        /// invitation, and many visibility rules depend on that mode.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetConnection(OutgoingConnection outgoingConnection)
        {
            _outgoingConnection = outgoingConnection;
            IsMeetingMode = _outgoingConnection.Invitation.IsMeetingSet;
        }

        /// <summary>
        /// Moves to the UI thread. All the real work happens in DisplayConnectionState.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void RefreshConnectionState()
        {
            WpfHelper.InvokeMethod(DisplayConnectionState, false);
        }

        /// <summary>
        /// Maps the connection's current state onto titles, texts, command flags, status text,
        /// audio, menus and disconnect handling. Steps that depend on an earlier one come after it.
        /// </summary>
        private void DisplayConnectionState()
        {
            try
            {
                if (!Shown)
                {
                    return;
                }

                SetTitle();
                SetConnectToText();
                SetServerSystemDependentTexts();

                // The control request button is enabled only in ViewOnly, and input control only
                // in FullControl. Any other control state, such as CommandLine, turns both off.
                SendClientControlRequestCommandEnabled = _outgoingConnection.ControlState == ClientControlState.ViewOnly;
                SetControlEnabled(_outgoingConnection.ControlState == ClientControlState.FullControl);

                // The status text is rewritten while an overlay is showing or while the state is
                // neither Draw nor CommandLine. Once the image is visible in Draw state the text
                // stays empty, so each later refresh does not hide the image again.
                if (!string.IsNullOrEmpty(_outgoingConnectionStateInfoString) || (_outgoingConnection.State != SioState.Draw && _outgoingConnection.State != SioState.CommandLine))
                {
                    OutgoingConnectionStateInfoString = SioStateDescription.ClientStateDescription(_outgoingConnection.State);
                }

                // Audio starts on the first Draw state. The flag is never reset in this class, so
                // reconnecting does not start it a second time.
                if (_outgoingConnection.State == SioState.Draw && !_audioIsInitialized)
                {
                    RaAudio.Instance.OnSessionStart(RaConfig.Instance.AudioConfig.DefaultSoundOutEnabled);
                    _audioIsInitialized = true;
                }

                EvalSecureScreenCommandsEnabled();
                _unattendedAccessDisconnectUi.EvalChangeModeEnabled();
                EvalIsOnSecureDesktop();
                SetSysCloseShortcutOnConnectionStateChange();
                _serverInputControlUi.InitMenu();

                // In Draw state the bindings that depend on the server version are raised again,
                // and the keyboard handler learns the remote system id.
                if (_outgoingConnection.State == SioState.Draw)
                {
                    OnPropertyChanged(nameof(ToggleBitmapQualityCommandEnabled));
                    OnPropertyChanged(nameof(ToggleBitmapSizeCommandEnabled));
                    OnPropertyChanged(nameof(ClipboardConfigEnabled));
                    OnPropertyChanged(nameof(DragDropConfigEnabled));
                    OnPropertyChanged(nameof(DrawCursorEnabled));
                    OnPropertyChanged(nameof(DisableAeroEnabled));
                    OnPropertyChanged(nameof(ChatIsNotSupported));
                    OnPropertyChanged(nameof(SoundIsNotSupported));
                    _keyboardEvents.SetRemoteSystemId(_outgoingConnection.ServerIdentity.SystemInfo.SystemId);
                }

                // Clearing the status in command-line mode shows the command-line panel, because
                // ImageIsVisible is false in that mode.
                if (_outgoingConnection.State == SioState.CommandLine)
                {
                    OutgoingConnectionStateInfoString = string.Empty;
                }

                // Both live states set up the connection menu and start the version check on a
                // worker thread. CheckServerVersion itself returns early unless the state is Draw.
                if (_outgoingConnection.State == SioState.Draw || _outgoingConnection.State == SioState.CommandLine)
                {
                    InitManageConnectionsMenu();
                    OnPropertyChanged(nameof(ManageConnectionsCommandEnabled));
                    Task.Run(() => CheckServerVersion());
                }

                // Only unexpected drops are handled here. A Disconnected state that follows
                // Disconnecting was requested and gets no message.
                if (_outgoingConnection.State == SioState.Disconnected && _outgoingConnection.PreviousState != SioState.Disconnecting)
                {
                    var reason = new System.Text.StringBuilder();
                    if (!string.IsNullOrEmpty(_outgoingConnection.DisconnectReason))
                    {
                        reason.Append(_outgoingConnection.DisconnectReason);
                    }

                    // The connection's own disconnect reason is used when present; otherwise a
                    // generic "connection was lost" text is shown.
                    if (reason.Length == 0)
                    {
                        reason.Append(Properties.Resources.strConnectionWasLost);
                    }

                    // Recording and sub-windows are shut down before either a retry starts or the
                    // final message appears.
                    OnCloseConnection();

                    bool retryEnabled = false;
                    bool serverShutdownInProgress = false;
                    if (_eventsHandler != null)
                    {
                        retryEnabled = _eventsHandler.IsRetryConnectionEnabled();
                        serverShutdownInProgress = _eventsHandler.IsServerShutdownInProgress();
                    }

                    // When retrying, the status text shows the retry notice and the retry is
                    // posted to the UI thread after a 200 ms sleep inside the posted delegate.
                    if (retryEnabled)
                    {
                        OutgoingConnectionStateInfoString = Properties.Resources.strStateClientConnectionRetry;
                        WpfHelper.InvokeMethod(() =>
                        {
                            System.Threading.Thread.Sleep(200);
                            RetryConnection();
                        }, false);
                    }
                    else
                    {
                        // With no retry, a full-screen message is shown. If the server is shutting
                        // down, its button hides the box and retries; otherwise it is an OK button
                        // bound to CloseWindowCommand.
                        var button = new ButtonParameters();
                        if (serverShutdownInProgress)
                        {
                            button.Text = Properties.Resources.strTryToReconnect;
                            button.Command = new CustomCommand(emptyObject =>
                            {
                                MessageBoxVisibility = Visibility.Collapsed;
                                RetryConnection();
                            });
                        }
                        else
                        {
                            button.Text = Properties.Resources.strOk;
                            button.Command = CloseWindowCommand;
                        }

                        ShowFullScreenMessageBox(new MessageBoxParameters { ImageName = "warningMessagePicture", MessageText = reason.ToString(), Button1 = button });
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.RefreshConnectionState", e);
            }
        }

        /// <summary>
        /// Runs on the UI thread and sends the same idle and reconnection flags to the sub-windows.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void OnIdleModeChanged(bool isIdleMode, bool isReconnectionInProgress)
        {
            WpfHelper.InvokeMethod(() =>
            {
	            IsIdleMode = isIdleMode;
	            IsServerReconnectionInProgress = isReconnectionInProgress;
	            _subWindowItems.OnIdleModeChanged(isIdleMode, isReconnectionInProgress);
			}, false);
		}

        /// <summary>
        /// Passed straight to the command-line view model on the caller's thread. The backing field
        /// must already exist, which happens once CommandLineVM has been read.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void OnCommandLineResponse(string response)
        {
            _commandLineVm.SetCommandLineResponse(response);
        }

        /// <summary>
        /// Applies a screen config received from the server. Monitors come first, because they
        /// create the monitor helper and resolution lists that later steps and the title rely on.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetSourceConfig(bool restartRequired)
        {
            SetMonitorsConfig();
            // Must run on every config so that a pending VDD request can be matched against the
            // server's reply.
            ProcessVddChangedConfig();

            SetBitmapQuality();

            DrawCursor = _outgoingConnection.ServerScreenConfig.DrawCursor;
            DisableDesktopWallpaper = _outgoingConnection.ServerScreenConfig.DisableDesktopWallpaper;
            DisableAero = _outgoingConnection.ServerScreenConfig.DisableAero;
            _serverInputControlUi.InitMenu();

            // Marks a redraw as in progress until the next frame arrives. When restartRequired is
            // true, the current images are also cleared so old frames are not shown.
            SetServerRedrawInProgress(true);

            if (restartRequired)
            {
                ClearImages();
            }

            _subWindowItems.SetSourceConfig();
            SetTitle();
        }

        /// <summary>
        /// Going through the SelectMonitor property creates the helper if needed, so Monitors is
        /// non-null for SetScreenResolutionsList.
        /// </summary>
        private void SetMonitorsConfig()
        {
            SelectMonitor.SetMonitorsOnClient(_outgoingConnection.ServerScreenConfig, IsMeetingMode, _outgoingConnection.IsManaged, _outgoingConnection.Identity.ProviderInfo);
            OnPropertyChanged(nameof(IsOneMonitorPerWindow));
			OnPropertyChanged(nameof(IsMultipleMonitorsPerWindow));
			SetScreenResolutionsList();
        }

        /// <summary>
        /// Only active monitors that also appear in Monitors get a resolution list. Other indexes
        /// are skipped without error.
        /// </summary>
        private void SetScreenResolutionsList()
        {
	        foreach (int monitorIndex in _outgoingConnection.ServerScreenConfig.GetActiveMonitorIndexes())
	        {
		        var monitorParameter = Monitors.FirstOrDefault(item => item.Index == monitorIndex);
				if (monitorParameter != null)
		        {
			        monitorParameter.ScreenResolutions = GetScreenResolutions(monitorIndex);
				}
	        }

			SetScreenResolutions();
		}


        /// <summary>
        /// Runs on the UI thread. It re-evaluates the states that depend on whether the remote
        /// screen is on the secure desktop.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetScreenState()
        {
            WpfHelper.InvokeMethod(() =>
            {
                EvalIsOnSecureDesktop();
                EvalSecureScreenCommandsEnabled();
                _unattendedAccessDisconnectUi.EvalChangeModeEnabled();
                ConditionalOfferVdd();
            }, false);
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetEventsHandler(IDisplayEventsHandler eventsHandler)
        {
            _eventsHandler = eventsHandler;
        }

#endregion

        #region OutgoingConnectionStateInfo

        #region ConnectToText

        /// <summary>
        /// Caption naming the target, used on the password, text-parameter and session screens.
        /// </summary>
        private string _connectToText;

        public string ConnectToText
        {
            get
            {
                return _connectToText;
            }
            set
            {
                _connectToText = value;
                OnPropertyChanged(nameof(ConnectToText));
            }
        }

		/// <summary>
		/// The title without the monitor suffix. Sub-windows read it through GetTitleBase to build
		/// their own titles.
		/// </summary>
		string _titleBase;

		/// <summary>
		/// Builds a title such as "&lt;product&gt; v&lt;version&gt; - &lt;computer&gt; -
		/// [&lt;channel&gt;] - &lt;control state&gt; - Meeting ID: &lt;id&gt; - &lt;recording&gt;".
		/// Each part after the version is added only when it applies.
		/// </summary>
		private void SetTitle()
        {
			try
			{
                var title = new System.Text.StringBuilder(RaLicenseDependantConfigStatic.ProductDisplayNameWithLicense);
                title.Append($" v{RaConfigStatic.ProductVersionAsString()}");

                string computerName = ResolveComputerName();
                if (!string.IsNullOrEmpty(computerName))
                {
                    title.Append($" - {computerName}");
                }

                if (_outgoingConnection.ChannelInfo != null && _outgoingConnection.ChannelInfo.Type != RaChannelType.None)
                {
                    string channelName = RaConvert.ToString(_outgoingConnection.ChannelInfo.Type, false);
                    if (!string.IsNullOrEmpty(channelName))
                    {
                        title.Append($" - [{channelName}]");
                    }
                }

                // Exactly one of these two parts is added: the control state, or, in command-line
                // mode, the command-line application.
                if (_outgoingConnection.ControlState != ClientControlState.CommandLine)
                {
                    title.Append($" - {RaConvert.ToString(_outgoingConnection.ControlState)}");
                }

				if (_outgoingConnection.ControlState == ClientControlState.CommandLine)
				{
					title.Append($" - {RaConvert.ToString(_outgoingConnection.Unattended.CommandLineMode.SysCmdApplication)}");
				}

				if (_isMeetingMode)
                {
                    title.Append($" - Meeting ID: {Invitation.FormatMeetingId(_outgoingConnection.Invitation.MeetingId)}");
                }

                if (_isSessionRecordingOn)
                {
                    title.Append(" - " + Properties.Resources.strRecordingON);
                }

                _titleBase = title.ToString();

                // In multi-window mode the main window's title also names its active monitor, so
                // each window can be told apart.
                Title = _outgoingConnection.ServerScreenConfig != null && _outgoingConnection.ServerScreenConfig.MultiMonitorMode == MultiMonitorMode.AllMonitorsOnMultipleWindows
                    ? _titleBase + " - " + ActiveMonitorTitle()
                    : _titleBase;

                _subWindowItems.SetTitle();
            }
			catch (Exception e)
			{
				Logger.Error($"{ClsName}.SetTitle", e);
			}
		}

        /// <summary>
        /// Meetings show the generic meeting text. Otherwise the computer name from
        /// ResolveComputerName is used, falling back to the formatted server id when no name is
        /// known.
        /// </summary>
        private void SetConnectToText()
        {
            if (_outgoingConnection == null)
            {
                return;
            }

            string displayInfo;
            if (_outgoingConnection.Invitation.IsMeetingSet)
            {
                displayInfo = Properties.Resources.strMeeting;
            }
            else
            {
                displayInfo = ResolveComputerName();

                if (string.IsNullOrEmpty(displayInfo))
                {
                    displayInfo = RaServerConfig.FormatId(_outgoingConnection.ServerIdentity.Credentials.Id);
                }
            }

            ConnectToText = string.Format(Properties.Resources.strConnectToMachineName, displayInfo);
        }

        private string _joinSessionText;

        public string JoinSessionText
        {
            get
            {
                return _joinSessionText;
            }
            set
            {
                _joinSessionText = value;
                OnPropertyChanged(nameof(JoinSessionText));
            }
        }

        private string _connectWithLogonCredentialsText;

        public string ConnectWithLogonCredentialsText
        {
            get
            {
                return _connectWithLogonCredentialsText;
            }
            set
            {
                _connectWithLogonCredentialsText = value;
                OnPropertyChanged(nameof(ConnectWithLogonCredentialsText));
            }
        }

        private string _osPasswordWatermarkText;

        public string OsPasswordWatermarkText
        {
            get
            {
                return _osPasswordWatermarkText;
            }
            set
            {
                _osPasswordWatermarkText = value;
                OnPropertyChanged(nameof(OsPasswordWatermarkText));
            }
        }


        /// <summary>
        /// All three texts are formatted with the display name of the server's operating system.
        /// </summary>
        private void SetServerSystemDependentTexts()
        {
            JoinSessionText = string.Format(Properties.Resources.btnJoinSession_Text, RaConvert.ToString(_outgoingConnection.ServerIdentity.SystemInfo.SystemId));

            ConnectWithLogonCredentialsText = string.Format(Properties.Resources.btnConnectWithLogonCredentials_Text,
                                                            RaConvert.ToString(_outgoingConnection.ServerIdentity.SystemInfo.SystemId));

            OsPasswordWatermarkText = string.Format(Properties.Resources.strOSPasswordWatermark,
                                                            RaConvert.ToString(_outgoingConnection.ServerIdentity.SystemInfo.SystemId));
        }

        /// <summary>
        /// Looks up a display name in order: the connection's own display name, then the
        /// address-book entry for the server id, then the servers-list entry. The result may be
        /// null or empty when none of them has a name.
        /// </summary>
        private string ResolveComputerName()
        {
            string displayInfo = _outgoingConnection.DisplayComputerName();

            if (string.IsNullOrEmpty(displayInfo))
            {
                RaClientServerItem serverItem = RaConfig.Instance.ClientConfig.ServersAddressBook.GetItem(_outgoingConnection.ServerIdentity.Credentials.Id);

                if (serverItem != null)
                {
                    displayInfo = serverItem.ComputerName;
                }

                if (string.IsNullOrEmpty(displayInfo))
                {
                    serverItem = RaConfig.Instance.ClientConfig.ServersList.GetItem(_outgoingConnection.ServerIdentity.Credentials.Id);

                    if (serverItem != null)
                    {
                        displayInfo = serverItem.ComputerName;
                    }
                }
            }

            return displayInfo;
        }

        #endregion

        #region PIN Screen

        /// <summary>
        /// Shown by EnterPassword and hidden again by PasswordEntered once a non-empty value has
        /// been taken.
        /// </summary>
        private Visibility _pinScreenVisibility = Visibility.Collapsed;

        public Visibility PinScreenVisibility
        {
            get
            {
                return _pinScreenVisibility;
            }
            set
            {
                _pinScreenVisibility = value;
                OnPropertyChanged(nameof(PinScreenVisibility));
            }
        }

        private string _pin;

        public string Pin
        {
            get
            {
                return _pin;
            }
            set
            {
                _pin = value;
                OnPropertyChanged(nameof(Pin));
            }
        }

        private string _customPassword;

        public string CustomPassword
        {
            get
            {
                return _customPassword;
            }
            set
            {
                _customPassword = value;
                OnPropertyChanged(nameof(CustomPassword));
            }
        }

		/// <summary>
		/// False when no password request is pending. True only for the CustomPasswords type.
		/// </summary>
		public bool UseCustomPasswordOnPinScreen
		{
			get
			{
                return _password is {Type: PasswordType.CustomPasswords};
			}
		}

		private string _twoFaCode;

        public string TwoFaCode
        {
            get
            {
                return _twoFaCode;
            }
            set
            {
                _twoFaCode = value;
                OnPropertyChanged(nameof(TwoFaCode));
            }
        }


        /// <summary>
        /// True for AuthCode and MachineSecret requests. The PIN screen then reads TwoFaCode
        /// instead of Pin or CustomPassword.
        /// </summary>
        public bool Use2FaCodeOnPinScreen
        {
            get
            {
                return _password != null && (_password.Type == PasswordType.AuthCode || _password.Type == PasswordType.MachineSecret);
            }
        }

        private bool _isPinFocused;

        public bool IsPinFocused
        {
            get
            {
                return _isPinFocused;
            }
            set
            {
                _isPinFocused = value;
                OnPropertyChanged(nameof(IsPinFocused));
            }
        }

        private bool _isCustomPasswordFocused;

        public bool IsCustomPasswordFocused
        {
            get
            {
				return _isCustomPasswordFocused;
            }
            set
            {
                _isCustomPasswordFocused = value;
                OnPropertyChanged(nameof(IsCustomPasswordFocused));
            }
        }

        private bool _is2FaCodeFocused;

        public bool Is2FaCodeFocused
        {
            get
            {
                return _is2FaCodeFocused;
            }
            set
            {
                _is2FaCodeFocused = value;
                OnPropertyChanged(nameof(Is2FaCodeFocused));
            }
        }

        /// <summary>
        /// The pending password request. PasswordEntered writes into this same object and passes it
        /// back to the handler.
        /// </summary>
        private EnterPassword _password;

        /// <summary>
        /// Runs on the UI thread. The change notifications for the two computed flags are needed
        /// because they read _password, which has just been replaced.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void EnterPassword(EnterPassword password)
        {
            try
            {
                WpfHelper.InvokeMethod(() =>
                {
                    _password = password;
                    SetConnectToText();

                    PinScreenVisibility = Visibility.Visible;

                    OnPropertyChanged(nameof(UseCustomPasswordOnPinScreen));
                    OnPropertyChanged(nameof(Use2FaCodeOnPinScreen));

                    // Focus goes to the field that matches the request type. A type not listed
                    // here leaves focus unchanged.
                    switch (password.Type)
                    {
                        case PasswordType.RandomPin:
                            IsPinFocused = true;
                            break;
                         
                        case PasswordType.CustomPasswords:
                            IsCustomPasswordFocused = true;
                            break;

                        case PasswordType.AuthCode:
                        case PasswordType.MachineSecret:
                            Is2FaCodeFocused = true;
                            break;
                    }
                }, false);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.EnterPassword", e);
            }
        }

        /// <summary>
        /// Confirmed is set before the empty check, so an empty entry marks the request confirmed
        /// but leaves the screen open and does not call the handler.
        /// </summary>
        private void PasswordEntered(object param = null)
        {
            _password.Confirmed = true;

            // The 2FA field takes priority, then the custom password, then the PIN. For example, a
            // MachineSecret request reads TwoFaCode.
            string password = Use2FaCodeOnPinScreen ? TwoFaCode : UseCustomPasswordOnPinScreen ? CustomPassword : Pin;

            if (string.IsNullOrEmpty(password))
            {
                return;
            }
            
            _password.Value = password;

            PinScreenVisibility = Visibility.Collapsed;

            if (Use2FaCodeOnPinScreen)
            {
                Is2FaCodeFocused = false;
            }

            // The PIN text is cleared for every type except CustomPasswords, including the 2FA
            // types. TwoFaCode and CustomPassword keep their text.
            if (UseCustomPasswordOnPinScreen)
            {
                IsCustomPasswordFocused = false;
            }
            else
            {
                Pin = string.Empty;
                IsPinFocused = false;
            }

            // The handler is notified last, after the screen and fields have been reset.
            _eventsHandler?.PasswordEntered(_password);
        }

        #endregion

        #region TextParameterScreen

        #region Visibility
        private Visibility _textParameterScreenVisibility = Visibility.Collapsed;

        public Visibility TextParameterScreenVisibility
        {
            get
            {
                return _textParameterScreenVisibility;
            }
            set
            {
                _textParameterScreenVisibility = value;
                OnPropertyChanged(nameof(TextParameterScreenVisibility));
            }
        }
        #endregion

        #region Id

        private string _textParameterId;

        public string TextParameterId
        {
            get
            {
                return _textParameterId;
            }
            set
            {
                _textParameterId = value;
                OnPropertyChanged(nameof(TextParameterId));
            }
        }
        #endregion

        #region Image
        private string _textParameterImageId;

        /// <summary>
        /// Private, and its setter raises TextParameterImage, the property the view binds to.
        /// </summary>
        private string TextParameterImageId
        {
            get
            {
                return _textParameterImageId;
            }
            set
            {
                _textParameterImageId = value;
                OnPropertyChanged(nameof(TextParameterImage));
            }
        }

        /// <summary>
        /// Looks up the image resource by id in the shared BaseDialog dictionary. Returns null when
        /// no id is set.
        /// </summary>
        public object TextParameterImage
        {
            get
            {
                return !string.IsNullOrEmpty(_textParameterImageId)
                    ? BaseDialog.ResourceDictionary[_textParameterImageId]
                    : null;
            }
        }

        #endregion

        #region Preface

        private string _textParameterPreface;

        public string TextParameterPreface
        {
            get
            {
                return _textParameterPreface;
            }
            set
            {
                _textParameterPreface = value;
                OnPropertyChanged(nameof(TextParameterPreface));
            }
        }
        #endregion

        private bool _isTextParameterFocused;

        public bool IsTextParameterFocused
        {
            get
            {
                return _isTextParameterFocused;
            }
            set
            {
                _isTextParameterFocused = value;
                OnPropertyChanged(nameof(IsTextParameterFocused));
            }
        }

        private string _textParameter;

        public string TextParameter
        {
            get
            {
                return _textParameter;
            }
            set
            {
                _textParameter = value;
                OnPropertyChanged(nameof(TextParameter));
            }
        }

        /// <summary>
        /// Kind of text request. It decides how ValidateTextParameter checks the value and which
        /// handler callback receives it.
        /// </summary>
        private enum EnterStringValueType
        {
            RsaService, RsaServer, DisplayComputerName
        }

        /// <summary>
        /// Pairs a string-value request with the preface text and image id shown for it.
        /// </summary>
        private class EnterStringValueUi
        {
            public EnterStringValueType Type;
            public string Preface;
            public string PrefaceImageId;
            public readonly EnterStringValue EnterStringValue;

            public EnterStringValueUi(EnterStringValue enterStringValue)
            {
                EnterStringValue = enterStringValue;
            }
        }

        /// <summary>
        /// The pending text request. Each EnterRsaPublicKey or EnterDisplayComputerName call
        /// replaces it.
        /// </summary>
        private EnterStringValueUi _enterTextParameter;

        /// <summary>
        /// ServiceContext selects RsaService or RsaServer. Both kinds are validated the same way
        /// and go back through RsaPublicKeyEntered.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void EnterRsaPublicKey(EnterRsaPublicKey rsaPublicKey)
        {
            var enterTextParameterUi = new EnterStringValueUi(rsaPublicKey)
            {
                Type = rsaPublicKey.ServiceContext ? EnterStringValueType.RsaService : EnterStringValueType.RsaServer,
                PrefaceImageId = "lockedPicture"
            };

            enterTextParameterUi.Preface = Properties.Resources.strEnterPublicKey;
            EnterTextParameter(enterTextParameterUi);
        }

        /// <summary>
        /// Sets the request's value to the local computer name first, so the input field opens with
        /// that name filled in.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void EnterDisplayComputerName(EnterStringValue displayComputerName)
        {
            displayComputerName.Value = RaConfig.Instance.GetComputerName();

            var enterTextParameterUi = new EnterStringValueUi(displayComputerName)
            {
                Type = EnterStringValueType.DisplayComputerName,
                PrefaceImageId = "OrganizeMeetingPicture",
                Preface = Properties.Resources.strEnterDisplayComputerName
            };

            EnterTextParameter(enterTextParameterUi);
        }

        /// <summary>
        /// Runs on the UI thread. The field starts from the request's current Value, and it gets
        /// focus once the screen is visible.
        /// </summary>
        private void EnterTextParameter(EnterStringValueUi enterTextParameterUi)
        {
            try
            {
                WpfHelper.InvokeMethod(() =>
                {
                    _enterTextParameter = enterTextParameterUi;
                    SetConnectToText();

                    TextParameter = enterTextParameterUi.EnterStringValue.Value;
                    TextParameterImageId = enterTextParameterUi.PrefaceImageId;
                    TextParameterPreface = enterTextParameterUi.Preface;
                    TextParameterScreenVisibility = Visibility.Visible;
                    IsTextParameterFocused = true;
                }, false);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.EnterTextParameter", e);
            }
        }

        // TextParameterEnterCommand
        private void TextParameterEntered(object emptyObject)
        {
            try
            {
                // An invalid value keeps the screen open. An error box appears only when
                // validation returned a message, so an empty display name is refused without any
                // message.
                if (!ValidateTextParameter(out var error))
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        ShowFullScreenMessageBox(new MessageBoxParameters { ImageName = "errorMessagePicture", MessageText = error, Button1 = new ButtonParameters { Text = Properties.Resources.strOk, Command = new CustomCommand(parameters => { MessageBoxVisibility = Visibility.Collapsed; })}});
                    }

                    return;
                }

                // The confirmed value is written back into the request object itself before the
                // screen is cleared, because the handler receives that object.
                _enterTextParameter.EnterStringValue.Confirmed = true;
                _enterTextParameter.EnterStringValue.Value = TextParameter;

                TextParameterScreenVisibility = Visibility.Collapsed;

                TextParameter = string.Empty;

                IsTextParameterFocused = false;

                switch (_enterTextParameter.Type)
                {
                    case EnterStringValueType.RsaService:
                    case EnterStringValueType.RsaServer:
                        // This cast holds because only EnterRsaPublicKey creates requests of the
                        // RSA kinds.
                        _eventsHandler?.RsaPublicKeyEntered((EnterRsaPublicKey)_enterTextParameter.EnterStringValue);
						break;

                    case EnterStringValueType.DisplayComputerName:
                        _eventsHandler?.DisplayComputerNameEntered(_enterTextParameter.EnterStringValue);
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.TextParameterEntered", e);
            }
        }

        /// <summary>
        /// RSA keys must pass the base64 check, which may also supply an error text. Display names
        /// only have to be non-empty.
        /// </summary>
        private bool ValidateTextParameter(out string error)
        {
            bool isValid = true;
            error = null;

            switch (_enterTextParameter.Type)
            {
                case EnterStringValueType.RsaService:
                case EnterStringValueType.RsaServer:
                    isValid = RsaEncryption.ValidateBase64(TextParameter, out error);
                    break;

                case EnterStringValueType.DisplayComputerName:
                    isValid = !string.IsNullOrEmpty(TextParameter);
                    break;
            }

            return isValid;
        }
        #endregion

        #endregion

		#region MissingProModeScreenVisibility

		/// <summary>
		/// Visibility flag for the missing-license screen; set by
		/// HandleMissingUnattendedAccessLicense and cleared when the user chooses to continue.
		/// </summary>
		private bool _missingProModeScreenVisibility;

        public bool MissingProModeScreenVisibility
        {
            get
            {
                return _missingProModeScreenVisibility;
            }
            set
            {
                _missingProModeScreenVisibility = value;
                OnPropertyChanged(nameof(MissingProModeScreenVisibility));
            }
        }

        private ConfirmJoinSessionMode _confirmJoinSessionOnMissingProMode;

        /// <summary>
        /// Runs on the UI thread. It stores the request and enables the join-session option only
        /// when the request allows it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void HandleMissingUnattendedAccessLicense(ConfirmJoinSessionMode confirmJoinSessionMode)
        {
            WpfHelper.InvokeMethod(() =>
            {
                try
                {
                    _confirmJoinSessionOnMissingProMode = confirmJoinSessionMode;
                    UseJoinSessionModeEnabled = confirmJoinSessionMode.Enabled;

                    MissingProModeScreenVisibility = true;
                }
                catch (Exception e)
                {
                    Logger.Error($"{ClsName}.HandleMissingUnattendedAccessLicense", e);
                }
            }, false);
        }

        /// <summary>
        /// The parameter "license", in any letter case, sets CloseArgs to ManageLicense and closes
        /// the window after a short delay. Any other value, or null, confirms join-session mode and
        /// hands the request back to the handler.
        /// </summary>
        private void OnMissingProModeCommand(object param)
        {
            try
            {
                if ((param == null ? string.Empty : param.ToString().ToLower()) == "license")
                {
                    CloseArgs = OutConnDisplayTerminateArgs.ManageLicense;
                    ConditionalClose();
                }
                else
                {
                    _confirmJoinSessionOnMissingProMode.Confirmed = true;

                    MissingProModeScreenVisibility = false;

                    _eventsHandler?.MissingUnattendedAccessLicenseHandled(_confirmJoinSessionOnMissingProMode);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.OnMissingProModeCommand", e);
            }
        }
        #endregion

        #region SessionScreen

        /// <summary>
        /// The pending unattended-access credential request, filled in by the session screens.
        /// </summary>
        private EnterUserCredentials _userCredentialsForUnattendedAccess;

        /// <summary>
        /// Set on the first Draw state so the audio session starts only once per window.
        /// </summary>
        private bool _audioIsInitialized;

        /// <summary>
        /// Stores the request on the caller's thread, then builds the screens on the UI thread.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void EnterUserCredentialsForUnattendedAccess(EnterUserCredentials userCredentials)
        {
            try
            {
                _userCredentialsForUnattendedAccess = userCredentials;
                WpfHelper.InvokeMethod(EnterUserCredentialsForUnattendedAccess, false);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.EnterUserCredentialsForUnattendedAccess", e);
            }
        }

        /// <summary>
        /// Users[0] is read, so the request must contain at least one user.
        /// </summary>
        private void EnterUserCredentialsForUnattendedAccess()
        {
            Sessions = new System.Collections.ObjectModel.ObservableCollection<string>(_userCredentialsForUnattendedAccess.Users);

            SelectedSession = Sessions[0];

            bool loginWithInvitationCredentialsOnFirstRequest = false;

            // A non-negative UserWithRaInConnectionIndex means a user session already has a
            // connection. Session selection is then disabled. On a retry the credential screen
            // opens directly; otherwise the join-existing layout is chosen.
            if (_userCredentialsForUnattendedAccess.UserWithRaInConnectionIndex >= 0)
            {
                SessionSelectionEnabled = false;

                if (_userCredentialsForUnattendedAccess.IsRetry)
                {
                    loginWithInvitationCredentialsOnFirstRequest = true;
                }
                else
                {
                    WindowsSessionsInfo = Properties.Resources.strWindowsSessionWithRaConnectionInfo_NoUserName;
                    JoinExistingConnectionEnabled = true;
                }
            }
            else
            {
                // Selection is enabled only when there are two or more entries and the first is
                // not "#".
                SessionSelectionEnabled = Sessions.Count > 1 && Sessions[0] != "#";

                if (_userCredentialsForUnattendedAccess.Users.Count == 1)
                {
                    WindowsSessionsInfo = string.Format(Properties.Resources.strWindowsSessionInfo, Properties.Resources.strAnotherUser);
                }
                else
                {
                    WindowsSessionsInfo = string.Format(Properties.Resources.strWindowsSessionsInfo, Properties.Resources.strOtherUsers);
                }

                JoinExistingConnectionEnabled = false;
            }

            UseJoinSessionModeEnabled = _userCredentialsForUnattendedAccess.ConfirmJoinSessionMode.Enabled;

            SetConnectToText();

			// Command-line mode skips the lite screen and opens the full credential screen with an
			// editable user name.
			if (_outgoingConnection.Unattended.CommandLineMode.IsSet)
			{
                SessionScreenLiteVisibility = false;
				SessionScreenVisibility = true;
				SessionScreenEditableUserNameVisibility = true;
                SessionScreenLockedUserNameVisibility = false;
				return;
            }

			if (loginWithInvitationCredentialsOnFirstRequest)
			{
				EnterExistingSessionCredentials(null);
			}
			else
            {
                SessionScreenLiteVisibility = true;
            }
        }

        /// <summary>
        /// A parameter of "True" or "False", in any case, chooses read-only joining explicitly. Any
        /// other non-empty parameter means read-only joining with that text as the session. Null or
        /// empty takes the credential path.
        /// </summary>
        private void UserCredentialsForUnattendedAccessEntered(object param = null)
        {
            // Confirmed stays false until the end, so the early return for an empty user name
            // leaves the request unconfirmed and the screen open.
            _userCredentialsForUnattendedAccess.Confirmed = false;

            bool openReadOnlySession;
            var parameterValue = param == null ? string.Empty : param.ToString();

            if (parameterValue.Equals(bool.TrueString, StringComparison.CurrentCultureIgnoreCase) || parameterValue.Equals(bool.FalseString, StringComparison.CurrentCultureIgnoreCase))
            {
                Boolean.TryParse(param.ToString(), out openReadOnlySession);

                // For an explicit "True", the user name is taken from the session that already has
                // a connection, unless that entry is "#".
                if (openReadOnlySession && _userCredentialsForUnattendedAccess.UserWithRaInConnectionIndex >= 0
                                        && _userCredentialsForUnattendedAccess.Users[_userCredentialsForUnattendedAccess.UserWithRaInConnectionIndex] != "#")
                {
                    _userCredentialsForUnattendedAccess.UserName = _userCredentialsForUnattendedAccess.Users[_userCredentialsForUnattendedAccess.UserWithRaInConnectionIndex];
                }
            }
            else
            {
                openReadOnlySession = !string.IsNullOrEmpty(parameterValue);
            }

            if (openReadOnlySession)
            {
                _userCredentialsForUnattendedAccess.ConfirmJoinSessionMode.Confirmed = true;

                // With selection enabled, the raw parameter text becomes the user name.
                if (SessionSelectionEnabled)
                {
                    _userCredentialsForUnattendedAccess.UserName = parameterValue;
                }
            }
            else
            {
	            // The full screen needs a user name and copies the entered credentials. The lite
	            // screen sends an empty user name and a null password.
	            if (SessionScreenVisibility)
	            {
		            // Enter session credentials

		            if (string.IsNullOrEmpty(SessionUserName))
		            {
			            return;
		            }

		            _userCredentialsForUnattendedAccess.UserName = SessionUserName;
		            _userCredentialsForUnattendedAccess.Password = UserPasswordForUnattendedAccess;

		            // Clear user credentials entered for previous requests
		            SessionUserName = string.Empty;
		            UserPasswordForUnattendedAccess = string.Empty;
	            }
	            else
	            {
		            // Connect immediately without credentials entry or Connect button
		            _userCredentialsForUnattendedAccess.UserName = string.Empty;
		            _userCredentialsForUnattendedAccess.Password = null;
	            }
			}

			// All session screens and focus flags are reset before the handler gets the confirmed
			// request.
			SessionScreenVisibility = false;
            SessionScreenLiteVisibility = false;
            IsUserNameFocused = false;
            IsFocusPassword = false;

            _userCredentialsForUnattendedAccess.Confirmed = true;

            _eventsHandler?.UnattendedAccessCredentialsEntered(_userCredentialsForUnattendedAccess);
        }

        /// <summary>
        /// Opens the full screen with the name of the user whose session already has a connection.
        /// A "#" entry becomes an empty, editable name; any other entry is locked and focus moves
        /// to the password.
        /// </summary>
        private void EnterExistingSessionCredentials(object emptyObject)
        {
            SessionUserName = _userCredentialsForUnattendedAccess.Users[_userCredentialsForUnattendedAccess.UserWithRaInConnectionIndex];
            SessionScreenLiteVisibility = false;
            SessionScreenVisibility = true;

            if (SessionUserName == "#")
            {
                SessionUserName = string.Empty;
            }

            SessionScreenEditableUserNameVisibility = string.IsNullOrEmpty(SessionUserName);
            SessionScreenLockedUserNameVisibility = !SessionScreenEditableUserNameVisibility;
        }

        #region Visibility

        private bool _sessionScreenVisibility;

        public bool SessionScreenVisibility
        {
            get
            {
                return _sessionScreenVisibility;
            }
            set
            {
                _sessionScreenVisibility = value;
                OnPropertyChanged(nameof(SessionScreenVisibility));
            }
        }

        private bool _sessionScreenLiteVisibility;

        public bool SessionScreenLiteVisibility
        {
            get
            {
                return _sessionScreenLiteVisibility;
            }
            set
            {
                _sessionScreenLiteVisibility = value;
                OnPropertyChanged(nameof(SessionScreenLiteVisibility));
            }
        }

        #endregion

        #region UnattendedConnect

        /// <summary>
        /// Write-only switch between two layouts: V2 when joining an existing connection is
        /// offered, V1 otherwise. The two visibilities are always opposite.
        /// </summary>
        private bool _joinExistingConnectionEnabled;

        private bool JoinExistingConnectionEnabled
        {
            set
            {
                _joinExistingConnectionEnabled = value;
                OnPropertyChanged(nameof(UnattendedConnectV1Visibility));
                OnPropertyChanged(nameof(UnattendedConnectV2Visibility));
            }
        }

        public bool UnattendedConnectV1Visibility
        {
            get { return !_joinExistingConnectionEnabled; }
        }

        public bool UnattendedConnectV2Visibility
        {
            get { return _joinExistingConnectionEnabled; }
        }

        #endregion
        #region UserName

        private bool _sessionScreenLockedUserNameVisibility;

        /// <summary>
        /// Setting true also moves focus to the password box, because the user name is fixed.
        /// </summary>
        public bool SessionScreenLockedUserNameVisibility
        {
            get
            {
                return _sessionScreenLockedUserNameVisibility;
            }
            set
            {
                _sessionScreenLockedUserNameVisibility = value;

                if (value)
                {
                    IsFocusPassword = true;
                }

                OnPropertyChanged(nameof(SessionScreenLockedUserNameVisibility));
            }
        }

        private bool _sessionScreenEditableUserNameVisibility = true;

        /// <summary>
        /// Setting true also moves focus to the user name box.
        /// </summary>
        public bool SessionScreenEditableUserNameVisibility
        {
            get
            {
                return _sessionScreenEditableUserNameVisibility;
            }
            set
            {
                _sessionScreenEditableUserNameVisibility = value;

                if (value)
                {
                    IsUserNameFocused = true;
                }

                OnPropertyChanged(nameof(SessionScreenEditableUserNameVisibility));
            }
        }

        private bool _isUserNameFocused;

        public bool IsUserNameFocused
        {
            get
            {
                return _isUserNameFocused;
            }
            set
            {
                _isUserNameFocused = value;
                OnPropertyChanged(nameof(IsUserNameFocused));
            }
        }

        private bool _isFocusPassword;

        public bool IsFocusPassword
        {
            get
            {
                return _isFocusPassword;
            }
            set
            {
                _isFocusPassword = value;
                OnPropertyChanged(nameof(IsFocusPassword));
            }
        }

        #endregion

        private System.Collections.ObjectModel.ObservableCollection<string> _sessions;

        public System.Collections.ObjectModel.ObservableCollection<string> Sessions
        {
            get
            {
                return _sessions;
            }
            set
            {
                _sessions = value;
                OnPropertyChanged(nameof(Sessions));
            }
        }

        private bool _sessionSelectionEnabled;

        public bool SessionSelectionEnabled
        {
            get
            {
                return _sessionSelectionEnabled;
            }
            set
            {
                _sessionSelectionEnabled = value;
                OnPropertyChanged(nameof(SessionSelectionEnabled));
            }
        }

        private string _selectedSession;

        public string SelectedSession
        {
            get
            {
                return _selectedSession;
            }
            set
            {
                _selectedSession = value;
                OnPropertyChanged(nameof(SelectedSession));
            }
        }

        private string _sessionUserName;

        public string SessionUserName
        {
            get
            {
                return _sessionUserName;
            }
            set
            {
                _sessionUserName = value;
                OnPropertyChanged(nameof(SessionUserName));
            }
        }

        private string _windowsSessionsInfo;

        public string WindowsSessionsInfo
        {
            get
            {
                return _windowsSessionsInfo;
            }
            set
            {
                _windowsSessionsInfo = value;
                OnPropertyChanged(nameof(WindowsSessionsInfo));
            }
        }

        private string _userPasswordForUnattendedAccess;

        public string UserPasswordForUnattendedAccess
        {
            get
            {
                return _userPasswordForUnattendedAccess;
            }
            set
            {
                _userPasswordForUnattendedAccess = value;
                OnPropertyChanged(nameof(UserPasswordForUnattendedAccess));
            }
        }

        private bool _userPasswordForUnattendedAccessIsEnabled = true;

        public bool UserPasswordForUnattendedAccessIsEnabled
        {
            get
            {
                return _userPasswordForUnattendedAccessIsEnabled;
            }
            set
            {
                _userPasswordForUnattendedAccessIsEnabled = value;
                OnPropertyChanged(nameof(UserPasswordForUnattendedAccessIsEnabled));
            }
        }

        private bool _useJoinSessionModeEnabled;

        public bool UseJoinSessionModeEnabled
        {
            get
            {
                return _useJoinSessionModeEnabled;
            }
            set
            {
                _useJoinSessionModeEnabled = value;
                OnPropertyChanged(nameof(UseJoinSessionModeEnabled));
            }
        }

        #endregion

        #region ViewToolBar

        /// <summary>
        /// True only in ViewOnly control state, as set by DisplayConnectionState.
        /// </summary>
        private bool _sendClientControlRequestCommandEnabled;

        public bool SendClientControlRequestCommandEnabled
        {
            get
            {
                return _sendClientControlRequestCommandEnabled;
            }
            set
            {
                _sendClientControlRequestCommandEnabled = value;
                OnPropertyChanged(nameof(SendClientControlRequestCommandEnabled));
            }
        }

        /// <summary>
        /// Requires a handler. Failures are logged. The host's refusal comes back through
        /// OnClientControlRequestRejected.
        /// </summary>
        public void SendClientControlRequest(object o)
        {
            try
            {
                _eventsHandler.SendClientControlRequest();
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.SendClientControlRequest", e);
            }
        }

        /// <summary>
        /// The message box is shown from a worker thread, so the caller is not blocked.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
		public void OnClientControlRequestRejected()
		{
			ShowSimpleMessageBox(Properties.Resources.strHostRejectedClientControlRequest, MessageBoxImage.Warning, "FullControlRejected");
        }

        /// <summary>
        /// wasEnabled is true when the value changes. Only a change to disabled stops clipboard and
        /// drag-drop file transfers: true to false stops them, while false to false does nothing.
        /// </summary>
        public void SetControlEnabled(bool value)
        {
	        var wasEnabled = IsControlEnabled != value;
            IsControlEnabled = value;
            _subWindowItems.SetControlEnabled(value);

            if (wasEnabled && !value)
			{
				ClipboardFiles.Instance.Terminate();
				DragDropFiles.Instance.Terminate();
			}
        }

        /// <summary>
        /// Both are false without a connection and otherwise depend on the server version.
        /// </summary>
        public bool ClipboardConfigEnabled => ServerFeatureSupported(VersionFeatures.V2_9_0_19453, false);
        public bool DragDropConfigEnabled => ServerFeatureSupported(VersionFeatures.V5_8_0_4, false);

        /// <summary>
        /// Both toggles change the client config, save it at once, and raise the base-class
        /// property that the menu binds to.
        /// </summary>
        private void ToggleClipboardSharingEnabled(object emptyObject)
        {
            RaConfig.Instance.ClientConfig.ClipboardSharingEnabled = !RaConfig.Instance.ClientConfig.ClipboardSharingEnabled;
            RaConfig.Instance.Save();
			OnPropertyChanged(nameof(ClipboardSharingEnabled));
		}

        private void ToggleDragDropFilesEnabled(object emptyObject)
        {
            RaConfig.Instance.ClientConfig.DragDropFilesEnabled = !RaConfig.Instance.ClientConfig.DragDropFilesEnabled;
            RaConfig.Instance.Save();
			OnPropertyChanged(nameof(DragDropFilesEnabled));
		}

        #endregion

        #region SwitchRoles

        /// <summary>
        /// Blocks until the user answers. On acceptance the client id is recorded as switching
        /// before the reply is sent, and the window closes afterwards on the UI thread. An error is
        /// logged and false is returned.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public bool OnSwitchRolesGeneralRequest()
        {
            var result = false;
            try
            {
                result = ShowConfirmationMessageBox(string.Format(Properties.Resources.strSwitchRolesClientConfirmation, _outgoingConnection.DisplayComputerName()), "SwitchRolesReq");
                if (result)
                {
                    AppState.Instance.SwitchRoles.ClientToHost.Set(_outgoingConnection.ClientId);
                }

                // The reply is sent whether or not the user accepted.
                _eventsHandler.SendSwitchRolesGeneralResponse(result);
                if (result)
                {
                    WpfHelper.InvokeMethod(() => { CloseWindowCommand.Execute(null); }, false);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.OnSwitchRolesGeneralRequest", e);
            }

            return result;
        }

        public void SendSwitchRolesGeneralRequest()
        {
            try
            {
                _eventsHandler.SendSwitchRolesGeneralRequest();
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.SendSwitchRolesGeneralRequest", e);
            }
        }

        /// <summary>
        /// Acceptance records the role switch and closes the window. Refusal shows a warning
        /// without blocking the caller.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void OnSwitchRolesGeneralResponse(bool result)
        {
            if (result)
            {
                AppState.Instance.SwitchRoles.ClientToHost.Set(_outgoingConnection.ClientId);
                WpfHelper.InvokeMethod(() => { CloseWindowCommand.Execute(null); }, false);
            }
            else
            {
                ShowSimpleMessageBox(Properties.Resources.strRemoteUserRejectedSwitchRolesGeneralRequest, MessageBoxImage.Warning, "SwitchRolesResp");
            }
        }
        #endregion

        #region AlienConnectionList
        /// <summary>
        /// Runs on the UI thread. Each new entry keeps the sound state of the matching entry in the
        /// current collection, which is why the lookups happen before the collection is cleared.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void OnAlienConnectionsList(List<AlienConnection> alienConnections)
        {
            try
            {
                WpfHelper.InvokeMethod(() =>
                {
                    var list = new List<AlienConnectionInfoVM>();
                    foreach (var alienConnection in alienConnections)
                    {
                        list.Add(new AlienConnectionInfoVM(alienConnection, _eventsHandler)
                                {
                                    SoundState = GetAlienConnectionSoundState(alienConnection.ClientId)
                                });
                    }

                    // In meeting mode the presenter entry is added when the list is empty, or
                    // relabelled when it exists. An entry for this machine is always appended.
                    if (IsMeetingMode)
                    {
                        if (list.Count < 1)
                        {
                            var item = new AlienConnectionInfoVM(null, string.Format(Properties.Resources.strPresenterMachineName, _outgoingConnection.DisplayComputerName()), _outgoingConnection.ServerIdentity.SystemInfo.UserName, true, true)
                            {
                                SoundState = GetAlienConnectionSoundState(null)
                            };
                            list.Add(item);
                        }
                        else
                        {
                            var supportPresenter = list.FirstOrDefault((a) => a.IsServer);
                            if (supportPresenter != null)
                            {
                                supportPresenter.ComputerName = string.Format(Properties.Resources.strPresenterMachineName, supportPresenter.ComputerName);
                            }
                        }

                        var item2 = new AlienConnectionInfoVM(_outgoingConnection.ClientId, string.Format(Properties.Resources.strYourMachineName, RaConfig.Instance.GetComputerName()), string.Empty, _outgoingConnection.Audio.CanHear, _outgoingConnection.Audio.CanSpeak)
                        {
                            SoundState = GetAlienConnectionSoundState(_outgoingConnection.ClientId)
                        };

                        list.Add(item2);
                    }
                    else
                    {
                        // Outside meeting mode, visibility uses the collection's count before this
                        // update and requires this connection to be the primary one.
                        AlienConnectionsVisible = (AlienConnections.Count > 0) && _outgoingConnection.IsPrimary;
                    }

                    // Entries are sorted by computer name. The disconnect-mode UI is re-evaluated
                    // only when the count changes.
                    list = list.OrderBy(a => a.ComputerName).ToList();
                    var count = AlienConnectionsCount;
                    AlienConnections.Clear();
                    AlienConnections.AddRange(list);
                    AlienConnectionsCount = AlienConnections.Count;
                    if (count != AlienConnectionsCount)
                    {
                        _unattendedAccessDisconnectUi.EvalChangeModeEnabled();
                    }
                }, false);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.OnAlienConnectionsList", e);
            }
        }


        public AlienConnectionInfoVMCollection AlienConnections
        {
            get
            {
                return _alienConnections;
            }
            set
            {
                _alienConnections = value;
                OnPropertyChanged(nameof(AlienConnections));
            }
        }

        /// <summary>
        /// An existing entry keeps its state. For an unknown id, only this client's own id can be
        /// Unmuted, and only while recorded sound output is enabled; null or foreign ids are Muted.
        /// </summary>
        private RaSoundState GetAlienConnectionSoundState(string clientId)
        {
            AlienConnectionInfoVM item = null;
            if (AlienConnections != null)
            {
                item = AlienConnections.FirstOrDefault(item => item.Match(clientId));
            }

            if (item == null)
            {
                if (string.IsNullOrEmpty(clientId) || clientId != _outgoingConnection.ClientId)
                {
                    return RaSoundState.Muted;
                }

                if (!RaAudio.Instance.RecordedSoundOutEnabled)
                {
                    return RaSoundState.Muted;
                }

                return RaSoundState.Unmuted;
            }

            return item.SoundState;
        }

        /// <summary>
        /// Ids that are not in the list are ignored.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetAlienConnectionSoundState(string clientId, RaSoundState soundState)
        {
            if (AlienConnections == null)
            {
                return;
            }

            var item = AlienConnections.FirstOrDefault(item => item.Match(clientId));
            if (item != null)
            {
                item.SoundState = soundState;
            }
        }

        /// <summary>
        /// Ids that are not in the list are ignored.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetAlienConnectionIsTypingInChat(string clientId, bool startedButStopped)
        {
	        if (AlienConnections == null)
	        {
		        return;
	        }

	        var item = AlienConnections.FirstOrDefault(item => item.Match(clientId));
	        if (item != null)
	        {
		        item.IsTypingInChat = startedButStopped;
			}
        }

		private bool _alienConnectionsVisible;

        public bool AlienConnectionsVisible
        {
            get
            {
                return _alienConnectionsVisible;
            }
            set
            {
                _alienConnectionsVisible = value;
                OnPropertyChanged(nameof(AlienConnectionsVisible));
            }
        }

        private int _alienConnectionsCount;

        public int AlienConnectionsCount
        {
            get
            {
                return _alienConnectionsCount;
            }
            set
            {
                _alienConnectionsCount = value;
                OnPropertyChanged(nameof(AlienConnectionsCount));
            }
        }

        #endregion

        #region CheckingServerVersion

        /// <summary>
        /// Set only after the checks that may pass on a later call (secure desktop, managed,
        /// version string, Draw state, known system). Checks after that point end the version check
        /// for good.
        /// </summary>
        private bool _serverVersionChecked;
        private bool _updateRequired;

        /// <summary>
        /// Called on a worker thread from DisplayConnectionState and again when leaving the secure
        /// desktop. At most one full check runs per window.
        /// </summary>
        private void CheckServerVersion()
        {
            try
            {
                if (_serverVersionChecked)
                {
                    return;
                }

                if (IsOnSecureDesktop)
                {
                    return;
                }

                if (_outgoingConnection.IsManaged)
                {
                    return;
                }

                if (string.IsNullOrEmpty(_outgoingConnection.ServerIdentity.VersionInfo.Application))
                {
                    return;
                }

                if (_outgoingConnection.State != SioState.Draw)
                {
                    return;
                }

                RaSystemId system = _outgoingConnection.ServerIdentity.SystemInfo.SystemId;

                if (system == RaSystemId.Unknown)
                {
                    return;
                }

				_serverVersionChecked = true;

                if (!RaConfig.Instance.AppFeaturesConfig.UpdateConfig.ModeAuto)
                {
                    return;
                }

                if (_isMeetingMode)
                {
                    return;
                }

				var hardwareId = _outgoingConnection.ServerIdentity.MibeLorUserIdentity.HardwareId;
                if (!string.IsNullOrEmpty(hardwareId))
                {
                    if (HardwareId.IsQuickSupportModeHid(hardwareId))
                    {
                        return;
                    }


                    if (HardwareId.IsBootRestoreModeHid(hardwareId))
                    {
                        return;
                    }
                }

                if (_outgoingConnection.ServerIdentity.MibeLorUserIdentity.IsQuickSupport)
				{
					return;
				}

				if (!MainMenuVM.Instance.MenuCheckForUpdateIsVisible)
                {
                    return;
                }

                string productAlias = null;

                // Only Windows and the four macOS system ids have a product alias. Other systems
                // leave it null and are not checked.
                switch (system)
                {
                    case RaSystemId.Windows: productAlias = RaConfigStatic.ProductAlias; break;
                    case RaSystemId.MacV1: productAlias = RaConfigStatic.MacProductAlias; break;
                    case RaSystemId.MacV2: productAlias = RaConfigStatic.MacV2ProductAlias; break;
                    case RaSystemId.MacArm: productAlias = RaConfigStatic.MacArmProductAlias; break;
                    case RaSystemId.MacArmV2: productAlias = RaConfigStatic.MacArmV2ProductAlias; break;
                }

				if (!string.IsNullOrEmpty(productAlias))
                {
                    // Parses the server's application version string. A malformed string throws
                    // and is logged, and since the flag is already set the check is not retried.
                    var thisVersion = new Version(_outgoingConnection.ServerIdentity.VersionInfo.Application);
                    var checkResult = AppInstaller.CheckForStandaloneUpdate(RaConfigStatic.ProductId, productAlias, thisVersion);
                    // The toolbar flag is raised whenever an update is needed. The prompt opens on
                    // its own only when the server supports remote update and control is enabled.
                    if (checkResult.UpdateRequired && checkResult.UpdateEnabled(_outgoingConnection.ServerIdentity.SystemInfo.SystemVersion))
                    {
                        RemoteUpdateRequired = true;

                        if (_outgoingConnection.ServerIdentity.VersionInfo.SupportsServerUpdate(_outgoingConnection.ServerIdentity.SystemInfo.SystemId) && _outgoingConnection.ControlEnabled)
                        {
                            WpfHelper.InvokeMethod(() => { OnRemoteUpdateRequired(null); }, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.CheckServerVersion", e);
            }
        }

        /// <summary>
        /// Local update flag, set by the background check in OnLoaded.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return _updateRequired;
            }
            set
            {
                _updateRequired = value;
                OnPropertyChanged(nameof(UpdateRequired));
            }
        }

        private bool _remoteUpdateRequired;

        public bool RemoteUpdateRequired
        {
            get
            {
                return _remoteUpdateRequired;
            }
            set
            {
                _remoteUpdateRequired = value;
                OnPropertyChanged(nameof(RemoteUpdateRequired));
            }
        }

        /// <summary>
        /// Three outcomes: offer to update when supported and in control, a warning in view-only
        /// mode, or a plain out-of-date warning when the server cannot be updated remotely.
        /// </summary>
        private void OnRemoteUpdateRequired(object emptyObject)
        {
            string message = string.Format(Properties.Resources.strRemoteVersionIsOutOfDate, RaConfigStatic.ProductDisplayName);
            if (_outgoingConnection.ServerIdentity.VersionInfo.SupportsServerUpdate(_outgoingConnection.ServerIdentity.SystemInfo.SystemId))
            {
                if (_outgoingConnection.ControlEnabled)
                {
                    if (ShowConfirmationMessageBox(message + "\n" + Properties.Resources.strDoYouWantToUpdateItNow, "RemoteAppUpdateV1"))
                    {
                        _eventsHandler.SendAppUpdateRequest();
                    }
                }
                else
                {
                    ShowSimpleMessageBox(message + "\n" + Properties.Resources.strUpdateRemoteComputerInViewOnlyMode, MessageBoxImage.Warning, "RemoteAppUpdateV2");
                }
            }
            else
            {
                ShowSimpleMessageBox(message, MessageBoxImage.Warning, "RemoteAppUpdateV3");
            }
        }

        /// <summary>
        /// Returns defaultValue when no connection exists. Features whose enum name starts with
        /// "MacOs_" count as supported on servers that are not MacV2. Every other case asks the
        /// server's version info.
        /// </summary>
        private bool ServerFeatureSupported(VersionFeatures feature, bool defaultValue)
        {
            if (_outgoingConnection == null)
            {
                return defaultValue;
            }

            if (feature.ToString().StartsWith("MacOs_") && !_outgoingConnection.ServerIdentity.SystemInfo.SystemId.IsMacV2SystemId())
			{
                return true;
			}

            return _outgoingConnection.ServerIdentity.VersionInfo.Supports(feature);
		}

        #endregion

        #region CopyServerCredentials

        private readonly CopyServerCredentialsVM _copyServerCredentialsVm = new CopyServerCredentialsVM();
        public CopyServerCredentialsVM CopyServerCredentialsVM { get { return _copyServerCredentialsVm; } }

        [System.Reflection.Obfuscation(Exclude = false)]
        public void SetServerCredentials(ServerCredentials serverCredentials)
        {
            _copyServerCredentialsVm.SetCredentials(serverCredentials);
        }

        #endregion

        #region MessageBox

        /// <summary>
        /// Maps the image kind to a resource name, with info as the fallback. The OK button hides
        /// the box and reports the contextId back to the handler.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void ShowFullScreenMessageBox(byte contextId, string text, RaMessageBoxConstants.Image image)
        {
            try
            {
                string imageName;
                switch (image)
                {
                    case RaMessageBoxConstants.Image.Warning:
                        imageName = "warningMessagePicture";
                        break;

                    case RaMessageBoxConstants.Image.Error:
                        imageName = "errorMessagePicture";
                        break;

                    default:
                        imageName = "infoMessagePicture";
                        break;
                }

                WpfHelper.InvokeMethod(() =>
                {
                    ShowFullScreenMessageBox(new MessageBoxParameters
                    {
                        ImageName = imageName,
                        MessageText = text,

                        Button1 = new ButtonParameters
                        {
                            Text = Properties.Resources.strOk,
                            Command = new CustomCommand(parameters =>
                            {
                                MessageBoxVisibility = Visibility.Collapsed;
                                _eventsHandler?.FullScreenMessageBoxCompleted(contextId);
                            })
                        }
                    });
                }, false);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ShowFullScreenMessageBox", e);
            }
        }

        #endregion

        #region ConnectionQualityIndicator

        private readonly SignalMeterControlVM _connQualityVm = new SignalMeterControlVM();
        public SignalMeterControlVM ConnQualityVM { get { return _connQualityVm; } }

        /// <summary>
        /// Zero or negative levels hide the indicator, so visibility must be raised whenever the
        /// level changes.
        /// </summary>
        public bool ConnectionQualityIndicatorIsVisible => _connQualityVm.Level > 0;

        [System.Reflection.Obfuscation(Exclude = false)]
        public void OnConnectionQualityLevelChanged(int level)
		{
			_connQualityVm.Level = level;
			OnPropertyChanged(nameof(ConnectionQualityIndicatorIsVisible));
		}

        #endregion ConnectionQualityIndicator

        #region OnInactivityNotification
        /// <summary>
        /// The countdown runs one second past the warning time; for example, 30000 ms gives 31000
        /// ms. Warnings under 1000 ms, which give a total below 2000 ms, are skipped.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void OnInactivityNotification(int milliseconds)
        {
			int autoCompleteDelay = milliseconds + 1000;
			if (autoCompleteDelay < 2000)
			{
				return;
            }

			// OK means disconnect now and Cancel means stay connected. OK is not the default
			// button, Cancel is not bound to Escape, and the system close button is hidden, so a
			// stray key does not choose an action.
			MessageBoxParameters mbParams = new MessageBoxParameters
			{
				MessageText = Properties.Resources.strInactivityTerminationWarning,
				MessageBoxButton = MessageBoxButton.OKCancel,

				OkText = Properties.Resources.btnDisconnectNow_Text,
				CancelText = Properties.Resources.btnStayConnected_Text,

				OkButtonIsDefault = false,
				DontUseOkButtonStyle = true,

				CancelButtonIsCancel = false,
				SysCloseButtonIsVisible = false,

				AutoCompleteMs = autoCompleteDelay,
				AutoCompleteCountdownIsVisible = true,
				AutoCompleteCountdownFormat = Properties.Resources.strInactivityTerminationCountdown,
			};

            WpfHelper.InvokeMethod(() =>
            {
	            ShowMessageBoxExt(mbParams, "Inactivity");

	            // When the countdown expires nothing is sent from here. Only an explicit click
	            // closes the window or sends the cancellation.
	            if (!mbParams.AutoCompleteFired)
	            {
		            if (mbParams.MessageBoxResult == MessageBoxResult.OK)
		            {
			            CloseWindowCommand.Execute(null);
		            }
		            else
		            {
			            _eventsHandler?.SendInactivityCancellation();
		            }
	            }

			}, false);
        }
        #endregion OnInactivityNotification

        /// <summary>
        /// False without a connection. Otherwise it depends on the server version.
        /// </summary>
        public bool DrawCursorEnabled => ServerFeatureSupported(VersionFeatures.V2_3_1_6838, false);

        private bool _drawCursor;
		public bool DrawCursor
        {
	        get
	        {
		        return _drawCursor;
	        }
	        set
	        {
		        _drawCursor = value;
		        OnPropertyChanged(nameof(DrawCursor));
	        }
        }

        /// <summary>
        /// Flips the flag in the shared server config, sends it without expecting a full redraw,
        /// and then updates the bound property straight away.
        /// </summary>
        private void ToggleDrawCursor(object o)
        {
            try
            {
                _outgoingConnection.ServerScreenConfig.DrawCursor = !_outgoingConnection.ServerScreenConfig.DrawCursor;
                SendConfigChangeRequest(false);
                DrawCursor = _outgoingConnection.ServerScreenConfig.DrawCursor;
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.ToggleDrawCursorMode", ex);
            }
        }
        #region ChangeScreenResolution

        private SelectMonitorVM _selectMonitorHelper;

        /// <summary>
        /// Created on first read. Toggling monitors is disabled in meeting mode through CanExecute,
        /// and ToggleMonitor checks the same rule again.
        /// </summary>
        public SelectMonitorVM SelectMonitor
        {
            get
            {
                if (_selectMonitorHelper == null)
                {
                    _selectMonitorHelper = new SelectMonitorVM
                    {
                        ToggleMonitorCommand = new CustomCommand(new CustomCommandParameters { CanExecuteMethod = o => !IsMeetingMode, ExecuteMethod = ToggleMonitor }),
                        ToggleVddCommand = new CustomCommand(ToggleVdd)
                    };
                }

                return _selectMonitorHelper;
            }
        }

        /// <summary>
        /// The parameter is a menu item index, not a monitor index. The server config turns it into
        /// a monitor index and mode, and items that fail validation are ignored.
        /// </summary>
        private void ToggleMonitor(object itemIndex)
        {
			if (IsMeetingMode)
			{
				return;
			}

            try
            {
                var monitorItemIndex = (int)itemIndex;

                if (!_outgoingConnection.ServerScreenConfig.ValidateMonitorItemIndex(monitorItemIndex, out var monitorIndex, out var multiMonitorMode))
                {
                    return;
                }

                ToggleMonitorCore(monitorIndex, multiMonitorMode);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ToggleMonitor", e);
            }
        }

        /// <summary>
        /// A changed monitor or mode is stored and sent, and a redraw is expected. Choosing the
        /// current multi-window setup again restores any hidden sub-windows.
        /// </summary>
        private void ToggleMonitorCore(int monitorIndex, MultiMonitorMode multiMonitorMode)
        {
	        if (!_outgoingConnection.ServerScreenConfig.ActiveMonitorsConfigMatch(monitorIndex, multiMonitorMode))
	        {
		        _outgoingConnection.ServerScreenConfig.UpdateActiveMonitorIndexes(monitorIndex);
		        _outgoingConnection.ServerScreenConfig.MultiMonitorMode = multiMonitorMode;

		        SendConfigChangeRequest(true);
	        }
	        else if (multiMonitorMode == MultiMonitorMode.AllMonitorsOnMultipleWindows)
	        {
		        _subWindowItems.RestoreHidden();
	        }
        }

        /// <summary>
        /// Works only while drawing with two or more monitors. In single-window mode it moves the
        /// view to the next monitor; in multi-window mode it activates the next monitor's window.
        /// </summary>
        private void ToggleMonitorView()
        {
	        try
	        {
                if (OutgoingConnection == null)
		        {
			        return;
		        }

                if (OutgoingConnection.State != SioState.Draw)
		        {
			        return;
		        }

		        if (OutgoingConnection.ServerScreenConfig.MonitorsCount <= 1)
		        {
			        return;
		        }

		        switch (OutgoingConnection.ServerScreenConfig.MultiMonitorMode)
		        {
                    case MultiMonitorMode.AllMonitorsOnSingleWindow:
                        ToggleMonitorCore(NextMonitorIndex(ActiveMonitorIndex()), MultiMonitorMode.AllMonitorsOnSingleWindow);
                        break;

                    case MultiMonitorMode.AllMonitorsOnMultipleWindows:
                        ToggleMonitorWindowCore(ActiveMonitorIndex());
                        break;
		        }
	        }
	        catch (Exception e)
	        {
		        Logger.Error($"{ClsName}.ToggleMonitorView", e);
	        }
        }

        /// <summary>
        /// Activates the main window when the next index is the one it shows, and the matching
        /// sub-window otherwise. Sub-windows reach this through ToggleMonitorWindow.
        /// </summary>
        private void ToggleMonitorWindowCore(int callerMonitorIndex)
        {
            int nextMonitorIndex = NextMonitorIndex(callerMonitorIndex);

            if (nextMonitorIndex == ActiveMonitorIndex())
            {
                OwnerWindow.Activate();
            }
            else
            {
	            _subWindowItems.Activate(nextMonitorIndex);
            }
        }

		/// <summary>
		/// Wraps to 0 when the next index equals MonitorsCount. With 3 monitors, 0 goes to 1 and 2
		/// goes to 0.
		/// </summary>
		private int NextMonitorIndex(int actualMonitorIndex)
		{
			int nextMonitorIndex = actualMonitorIndex + 1;

            if (nextMonitorIndex == OutgoingConnection.ServerScreenConfig.MonitorsCount)
            {
				nextMonitorIndex = 0;
			}

			return nextMonitorIndex;
		}

		/// <summary>
		/// Flips VDD in the shared server config before sending the request.
		/// </summary>
		private void ToggleVdd(object unused)
		{
			_outgoingConnection.ServerScreenConfig.Vdd.Enabled = !_outgoingConnection.ServerScreenConfig.Vdd.Enabled;
			SendVddChangeRequest();
		}

		/// <summary>
		/// False while there is no connection or screen config.
		/// </summary>
		public bool VddEnabled
		{
			get
			{
				if (_outgoingConnection == null)
				{
					return false;
				}

				if (_outgoingConnection.ServerScreenConfig == null)
				{
					return false;
				}

				return _outgoingConnection.ServerScreenConfig.Vdd.Enabled;
			}
		}

		private void ConditionalOfferVdd()
        {
        }

		/// <summary>
		/// Pending VDD request and its requested value, kept so the next server config can be
		/// checked and saved by ProcessVddChangedConfig.
		/// </summary>
		private bool _vddChangeRequested;

		private bool _vddChangeRequestValue;

		/// <summary>
		/// Enabling VDD also turns off VDD offers in the client config, fills the client monitors
		/// and switches to full screen. The request is recorded before sending so the reply can be
		/// matched to it.
		/// </summary>
		private void SendVddChangeRequest()
		{
			OnPropertyChanged(nameof(VddEnabled));

			if (_outgoingConnection.ServerScreenConfig.Vdd.Enabled)
			{
				RaConfig.Instance.ClientConfig.DisableVddOffers = true;
				_outgoingConnection.ServerScreenConfig.Vdd.FillClientMonitors(true);

				if (!FullScreenMode)
				{
					ToggleFullScreenMode(null);
				}
			}

			VddChangeRequested = true; // for updating configured state 
			_vddChangeRequestValue = _outgoingConnection.ServerScreenConfig.Vdd.Enabled;

			SendConfigChangeRequest(true);
		}

		public bool VddChangeRequested
		{
			get
			{
				return _vddChangeRequested;
			}
			set
			{
				_vddChangeRequested = value;
				OnPropertyChanged(nameof(VddChangeRequested));
			}

		}
		/// <summary>
		/// Called from SetSourceConfig. Without a pending request it arms one when the server
		/// reports EnabledWithDelay. With a pending request it clears it and saves the server's VDD
		/// state only when that state equals the requested value.
		/// </summary>
		private void ProcessVddChangedConfig()
        {
            try
            {
                if (!VddChangeRequested)
                {
                    if (_outgoingConnection.ServerScreenConfig.Vdd.EnabledWithDelay)
                    {
                        VddChangeRequested = true;
                    }

                    return;
                }

                VddChangeRequested = false; // Clear the request

                if (_outgoingConnection.ServerScreenConfig.Vdd.Enabled != _vddChangeRequestValue)
                {
                    return;
                }

                // The server's stored VDD pair is written only when its value differs or it was
                // never configured. For example, after enabling, the reply stores Enabled true and
                // Configured true.
                ConfigPair configPair = RaConfig.Instance.ClientConfig.ServersConfigList.SaveItem(_outgoingConnection.ServerIdentity.Credentials.Id).ScreenConfig.GetConfigPair("Vdd");

                if (configPair.Enabled != _outgoingConnection.ServerScreenConfig.Vdd.Enabled || !configPair.Configured)
                {
                    configPair.Enabled = _outgoingConnection.ServerScreenConfig.Vdd.Enabled;
                    configPair.Configured = true;
                    RaConfig.Instance.ClientConfig.ServersConfigList.SaveItem(_outgoingConnection.ServerIdentity.Credentials.Id, configPair);
                    RaConfig.Instance.Save();
                }
			}
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ProcessVddChangedConfig", e);
            }
        }

        /// <summary>
        /// Expects an object[] of { monitorIndex, resolutionIndex } as ints. Null or shorter arrays
        /// are ignored, and other types throw and are logged.
        /// </summary>
        public void ToggleScreenResolution(object parameter)
        {
            try
            {
                if (parameter == null)
                {
                    return;
                }

                object[] itemsPair = (object[])parameter;
                if (itemsPair.Length < 2)
                {
                    return;
                }

                int monitorIndex = (int)itemsPair[0];
                int resolutionIndex = (int)itemsPair[1];

                ToggleScreenResolution(monitorIndex, resolutionIndex);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ToggleScreenResolutionExecute", e);
            }
        }

        /// <summary>
        /// Picking the current size does nothing. Otherwise the active monitor's size is changed,
        /// sent with a redraw expected, and then it may be offered for saving.
        /// </summary>
        private void ToggleScreenResolution(int monitorIndex, int resolutionIndex)
        {
            try
            {
                ActiveMonitorConfig activeMonitorConfig = _outgoingConnection.ServerScreenConfig.ActiveMonitorByIndex(monitorIndex);
                CommonHelpers.SystemInfo.ScreenResolution screenResolution = activeMonitorConfig.Resolutions[resolutionIndex];

                if (screenResolution.SizeEquals(activeMonitorConfig.Size))
                {
                    return;
                }

                activeMonitorConfig.Size = new System.Drawing.Size(screenResolution.X, screenResolution.Y);
                SendConfigChangeRequest(true);

                ProcessScreenResolutionConfig(monitorIndex, screenResolution);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ToggleScreenResolution", e);
            }
        }

        /// <summary>
        /// Asks only for unattended connections without VDD, on servers that support setting the
        /// resolution, and with a stored config entry. Configured records "do not show again" and
        /// Enabled records a Yes answer.
        /// </summary>
        private void ProcessScreenResolutionConfig(int monitorIndex, CommonHelpers.SystemInfo.ScreenResolution newScreenResolution)
        {
            try
            {
                if (!_outgoingConnection.Unattended.IsSet)
                {
                    return;
                }

                if (_outgoingConnection.ServerScreenConfig.Vdd.Enabled)
                {
                    return;
                }

                if (!ServerFeatureSupported(VersionFeatures.SetScreenResolution, false))
                {
                    return;
                }

                RaClientServerConfigItem configItem = RaConfig.Instance.ClientConfig.ServersConfigList.GetItem(_outgoingConnection.ServerIdentity.Credentials.Id);
                if (configItem == null)
                {
                    return;
                }

                ConfigPair configPair = configItem.ScreenConfig.GetConfigPair("ScrRes");
                if (!configPair.Configured)
                {
                    MessageBoxParameters mbParameters = new MessageBoxParameters { MessageText = Properties.Resources.strSaveScreenResolutionConfirmation, MessageBoxButton = MessageBoxButton.YesNo, MessageBoxImage = MessageBoxImage.Warning, DoNotShowInFutureText = Properties.Resources.strDoNotShowDialogInFuture };
                    ShowMessageBoxExt(mbParameters, "ScreenResolution");

                    // The answer is saved even when not marked as configured, so a Yes without the
                    // tick is asked again at the next change.
                    configPair.Configured = mbParameters.DoNotShowInFuture;
                    configPair.Enabled = mbParameters.MessageBoxResult == MessageBoxResult.Yes;

                    RaConfig.Instance.ClientConfig.ServersConfigList.SaveItem(_outgoingConnection.ServerIdentity.Credentials.Id, configPair);
                    RaConfig.Instance.Save();
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ProcessScreenResolutionConfig", e);
            }
        }
        #endregion

        #region BitmapQuality

        /// <summary>
        /// The dialog works on a copy of the server config. With WebRTC media channels the quality
        /// mode shown comes from the client config, resolved to the active item for this server's
        /// version.
        /// </summary>
        private void ConfigBitmapQuality(object emptyObject)
        {
            try
            {
                var control = new ConfigBitmapQualityControl();
				var dataContext = (ConfigBitmapQualityVM)control.DataContext;

                var monitorSizes = _outgoingConnection.ServerScreenConfig.ActiveMonitors.Select(item => item.Size).ToList();

                var configToDisplay = new ScreenViewConfigBase();
                _outgoingConnection.ServerScreenConfig.Copy(configToDisplay, true, true);

                if (_outgoingConnection.WebRtcMediaChannelsInUse)
                {
                    configToDisplay.BitmapQualityMode = RaConfig.Instance.ClientConfig.ScreenViewConfig.BitmapQualityMode;

                    var bitmapQualityCollection = RaBitmapQualityUi.GetCollection(RaConfig.Instance.ClientConfig.ScreenViewConfig.BitmapQualityMode, _outgoingConnection.ServerIdentity.VersionInfo);
                    configToDisplay.BitmapQualityMode = bitmapQualityCollection.First(item => item.IsActive).Mode;
                }

                dataContext.Init(monitorSizes, configToDisplay, _outgoingConnection.ServerIdentity.VersionInfo, _outgoingConnection.WebRtcMediaChannelsInUse);

				// Closed event is also called on OK button click
                dataContext.Closed += (o, args) =>
                {
                    // A null result (closed without a choice) or a false result saves nothing.
                    if (dataContext.DialogResult == null)
                    {
                        return;
                    }

                    if (!dataContext.DialogResult.Value)
                    {
                        return;
                    }

                    // Starts from the saved client config and lays the dialog result over it. The
                    // first flag is the negated WebRTC flag, so the parts copied depend on whether
                    // WebRTC media channels are in use.
                    var configSaved = new ScreenViewConfigBase();
                    RaConfig.Instance.ClientConfig.ScreenViewConfig.Copy(configSaved, true, true);

                    dataContext.ResultViewConfig.Copy(configSaved, !_outgoingConnection.WebRtcMediaChannelsInUse, true);
					
                    if (configSaved.Equals(configToDisplay, true))
                    {
                        return;
                    }

                    // Saves the client config only when the choice differs from what was shown.
                    // The server is updated only when its config differs too, and the request
                    // expects a redraw.
                    configSaved.Copy(RaConfig.Instance.ClientConfig.ScreenViewConfig, true, configSaved.BitmapSizeMode != _outgoingConnection.ServerScreenConfig.BitmapSizeMode);
                    RaConfig.Instance.Save();

                    if (configSaved.Equals(_outgoingConnection.ServerScreenConfig, !_outgoingConnection.WebRtcMediaChannelsInUse))
                    {
                        return;
                    }

                    configSaved.Copy(_outgoingConnection.ServerScreenConfig, !_outgoingConnection.WebRtcMediaChannelsInUse, true);
                    SendConfigChangeRequest(true);
                };
                
                ModalControls.Show(new ModalControlItem { UserControl = control });
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ConfigBitmapQuality", e);
            }
        }

        /// <summary>
        /// Both the menu list and its title follow the server's current quality mode, so they
        /// change only when a new server config arrives.
        /// </summary>
        private void SetBitmapQuality()
        {
            BitmapQualityCollection = RaBitmapQualityUi.GetCollection(_outgoingConnection.ServerScreenConfig.BitmapQualityMode, _outgoingConnection.ServerIdentity.VersionInfo);
            BitmapQualityMenuTitle = string.Format(Properties.Resources.mnuBitmapQuality, RaBitmapQuality.GetDsc(_outgoingConnection.ServerScreenConfig.BitmapQualityMode));
        }

        public string BitmapQualityMenuTitle
		{
			get
			{
				return _bitmapQualityMenuTitle;
			}
			set
			{
				_bitmapQualityMenuTitle = value;
				OnPropertyChanged(nameof(BitmapQualityMenuTitle));
			}
		}

		private string _bitmapQualityMenuTitle;

        public System.Collections.ObjectModel.ObservableCollection<RaBitmapQualityUi> BitmapQualityCollection
		{
            get
            {
	            return _bitmapQualityCollection;
            }
            set
            {
	            _bitmapQualityCollection = value;
	            OnPropertyChanged(nameof(BitmapQualityCollection));
            }
		}
		private System.Collections.ObjectModel.ObservableCollection<RaBitmapQualityUi> _bitmapQualityCollection;

		/// <summary>
		/// Sets the mode and sends the change. The menu updates when the server's config comes back
		/// through SetSourceConfig.
		/// </summary>
		public void ToggleBitmapQuality(BitmapQualityMode mode)
        {
            try
            {
                _outgoingConnection.ServerScreenConfig.BitmapQualityMode = mode;

                SendConfigChangeRequest(true);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ToggleBitmapQuality", e);
            }
        }

		/// <summary>
		/// Both toggles are off in meeting mode or in command-line mode, and both use the
		/// ToggleBitmapQuality version feature.
		/// </summary>
		public bool ToggleBitmapQualityCommandEnabled => !IsMeetingMode && !CommandLinePanelIsVisible && ServerFeatureSupported(VersionFeatures.ToggleBitmapQuality, true);

		public bool ToggleBitmapSizeCommandEnabled => !IsMeetingMode && !CommandLinePanelIsVisible && ServerFeatureSupported(VersionFeatures.ToggleBitmapQuality, true);

		#endregion


		/// <summary>
		/// Off on the secure desktop and for servers without the DWM window-rect feature.
		/// </summary>
		public bool DisableAeroEnabled => !IsOnSecureDesktop && ServerFeatureSupported(VersionFeatures.UseDwmApiForWindowRectInWindowsClient, false); 

		private bool _disableAero = true;

		public bool DisableAero
        {
			get
			{
				return _disableAero;
			}
			
            set
            {
				_disableAero = value;
				OnPropertyChanged(nameof(DisableAero));
			}
		}

		/// <summary>
		/// Only the server config is flipped here. The bound DisableAero value follows when
		/// SetSourceConfig receives the new config.
		/// </summary>
		private void ToggleDisableAero(object o)
        {
			try
			{
				_outgoingConnection.ServerScreenConfig.DisableAero = !_outgoingConnection.ServerScreenConfig.DisableAero;
				SendConfigChangeRequest(true);
			}
			catch(Exception ex)
			{
				Logger.Error($"{ClsName}.ToggleAero", ex);
			}
        }

		private bool _disableDesktopWallpaper = true;

		public bool DisableDesktopWallpaper
        {
			get
			{
				return _disableDesktopWallpaper;
			}
			
            set
            {
				_disableDesktopWallpaper = value;
				OnPropertyChanged(nameof(DisableDesktopWallpaper));
			}
		}

		/// <summary>
		/// As with Aero, the bound value is updated only by the next SetSourceConfig.
		/// </summary>
		private void ToggleDesktopWallpaper(object o)
        {
			try
			{
				_outgoingConnection.ServerScreenConfig.DisableDesktopWallpaper = !_outgoingConnection.ServerScreenConfig.DisableDesktopWallpaper;
				SendConfigChangeRequest(true);
			}
			catch(Exception ex)
			{
				Logger.Error($"{ClsName}.ToggleDesktopWallpaper", ex);
			}
        }

        /// <summary>
        /// Flips the client's forwarded sound setting, sends a config change without a redraw, and
        /// then saves.
        /// </summary>
        private void ToggleForwardedSoundOut(object o)
        {
            try
            {
                RaConfig.Instance.ClientConfig.AudioConfig.ForwardedSoundOutEnabled = !RaConfig.Instance.ClientConfig.AudioConfig.ForwardedSoundOutEnabled;
                SendConfigChangeRequest(false);
                RaConfig.Instance.Save();
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.ToggleForwardedSoundOut", ex);
            }
        }

        #region SendCtrlAltDel

        private bool _sendCtrlAltDelCommandEnabled;

        public bool SendCtrlAltDelCommandEnabled
        {
            get
            {
                return _sendCtrlAltDelCommandEnabled;
            }
            set
            {
                _sendCtrlAltDelCommandEnabled = value;
                OnPropertyChanged(nameof(SendCtrlAltDelCommandEnabled));
            }
        }

        /// <summary>
        /// Requires full control, the secure desktop or the always-enabled flag, and server
        /// support.
        /// </summary>
        private void EvalSendCtrlAltDelCommandEnabled()
        {
            SendCtrlAltDelCommandEnabled = _outgoingConnection.ControlState == ClientControlState.FullControl
                                           && (_outgoingConnection.OnSecureDesktop || _outgoingConnection.SendCtrlAltDelIsAlwaysEnabled)
                                           && ServerFeatureSupported(VersionFeatures.CtrlAltDelInRemoteDesktopWindow, false);
        }

        private void SendCtrlAltDel(object o)
        {
            _eventsHandler.SendCtrlAltDel();
        }

        #endregion

        #region SendWinPasswordCommand

        private bool _sendWinPasswordCommandEnabled;

        public bool SendWinPasswordCommandEnabled
        {
            get
            {
                return _sendWinPasswordCommandEnabled;
            }
            set
            {
                _sendWinPasswordCommandEnabled = value;
                OnPropertyChanged(nameof(SendWinPasswordCommandEnabled));
                OnPropertyChanged(nameof(SendWinPasswordCommandCaption));
            }
        }

        /// <summary>
        /// On the secure desktop the action pastes the OS password, named after the server system.
        /// Elsewhere it is a general paste.
        /// </summary>
        public string SendWinPasswordCommandCaption
        {
            get
            {
                return _outgoingConnection.OnSecureDesktop
                    ? string.Format(Properties.Resources.strPasteWindowsPassword, RaConvert.ToString(_outgoingConnection.ServerIdentity.SystemInfo.SystemId))
                    : Properties.Resources.strPasteOnRemoteComputer;
            }
        }

        /// <summary>
        /// Requires full control and send-password support. The action is offered on the secure
        /// desktop, or elsewhere when the server has the OS password box.
        /// </summary>
        private void EvalSendWinPasswordCommandEnabled()
        {
            SendWinPasswordCommandEnabled = _outgoingConnection.ControlState == ClientControlState.FullControl
                                            && (_outgoingConnection.OnSecureDesktop || ServerFeatureSupported(VersionFeatures.OsPasswordBox, false))
                                            && ServerFeatureSupported(VersionFeatures.SendOsPassword, false);
        }

		/// <summary>
		/// Key shared by every dialog this window registers in _dialogControllers.
		/// </summary>
		private const string DialogControllerClientId = "This";

		/// <summary>
		/// Opens a non-modal paste dialog filled with the clipboard text and limited to 255
		/// characters. A worker waits for the dialog to finish and then removes its controller.
		/// </summary>
		private void SendWinPassword(object o)
        {
            try
            {
                ConfirmationDialogController controller = _dialogControllers.Add(DialogControllerClientId, "WinPassword");
                var control = new EnterPasswordControl();
                var vm = (EnterPasswordVM)control.DataContext;

                vm.Title = Properties.Resources.PasteOnRemoteComputer_Title;
                vm.Preface = Properties.Resources.strBeforePasting;
                vm.Watermark = Properties.Resources.strEnterTextToPasteWatermark;

                if(WinApiClipboard.GetText(out string strClipboard, false))
                {
                    vm.Password = strClipboard;
                }

                vm.PasswordMaxLength = 255;

                // The text is sent only on OK with a non-empty value. Each close path still
                // reactivates the window and completes the controller.
                vm.Closed += (sender, e) =>
                {
                    if (vm.DialogResult != null)
                    {
                        if (vm.DialogResult.Value && !string.IsNullOrEmpty(vm.Password))
                            _eventsHandler.SendWindowsPassword(vm.Password);
                    }

                    OwnerWindow.Activate();

                    controller.Completed();
                };

                vm.SetOkButtonText(Properties.Resources.btnPaste_Text);

                var dialog = new BaseDialog { Owner = OwnerWindow, UserControl = control };
                // The abort delegate closes the dialog only if it has loaded. It is set before
                // Show, so an abort at any point has something to call.
                controller.SetAbortDelegate(() =>
				{
					if (dialog.IsWindowLoaded)
					{
						dialog.Close();
					}
				});

				dialog.Show();
                Task.Run(() =>
				{
					controller.Wait();
					_dialogControllers.Remove(controller);
				});
			}
			catch (Exception e)
            {
                Logger.Error($"{ClsName}.SendWinPassword", e);
            }
        }
		#endregion

		/// <summary>
		/// Run whenever control state or the secure-desktop state may have changed.
		/// </summary>
		private void EvalSecureScreenCommandsEnabled()
        {
            EvalSendCtrlAltDelCommandEnabled();
            EvalSendWinPasswordCommandEnabled();
        }

        #region Connection Statistics

        /// <summary>
        /// WebRTC statistics are skipped in command-line mode, and the info view receives null for
        /// them.
        /// </summary>
        private void ShowConnectionInfo(object emptyObject)
        {
            try
            {
                string webRtcConnectionStatistics = null;
				if (!_outgoingConnection.Unattended.CommandLineMode.IsSet)
                {
                    webRtcConnectionStatistics = _eventsHandler.GetWebRtcConnectionStatistics();
                }

                var control = new OutgoingConnectionInfoControl();
                control.DataContext = new OutgoingConnectionInfoVM(_outgoingConnection, webRtcConnectionStatistics);

                ModalControls.Show(new ModalControlItem { UserControl = control });
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ShowConnectionStatistics", e);
            }
        }

        #endregion ConnectionStatistics

        #region ShowMessageBox
        private MessageBoxParameters _messageBoxParameters;

        public MessageBoxParameters MessageBoxParameters
        {
            get
            {
                return _messageBoxParameters;
            }
            set
            {
                _messageBoxParameters = value;
                OnPropertyChanged(nameof(MessageBoxParameters));
            }
        }

        public Visibility MessageBoxVisibility
        {
            get
            {
                return _messageBoxVisibility;
            }
            set
            {
                _messageBoxVisibility = value;
                OnPropertyChanged(nameof(MessageBoxVisibility));
            }
        }

        private Visibility _messageBoxVisibility = Visibility.Collapsed;

        /// <summary>
        /// Shows the overlay message box and gives keyboard focus to its first button. OwnerWindow
        /// must be a RemoteDesktopWindow for the button lookup.
        /// </summary>
        private void ShowFullScreenMessageBox(MessageBoxParameters parameters)
        {
	        MessageBoxParameters = parameters;
	        MessageBoxVisibility = Visibility.Visible;

	        var button = (System.Windows.Controls.Button)((RemoteDesktopWindow)OwnerWindow).FindName("messageBoxButton1");
	        if (button != null)
	        {
		        Keyboard.Focus(button);
			}
        }

		/// <summary>
		/// Runs ShowMessageBoxExt on a worker thread, so the caller returns before the user closes
		/// the box.
		/// </summary>
		private void ShowSimpleMessageBox(string text, MessageBoxImage image, string dialogId)
        {
            Task.Run(() =>
            {
                try
				{
					ShowMessageBoxExt(new MessageBoxParameters { MessageText = text, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = image }, dialogId);
				}
				catch (Exception e)
				{
					Logger.Error($"{ClsName}.ShowSimpleMessageBox", e);
				}
            });
		}

        /// <summary>
        /// Blocks until the box closes or is aborted. Only Yes returns true; No, abort and errors
        /// return false.
        /// </summary>
        private bool ShowConfirmationMessageBox(string text, string dialogId)
        {
			var finalResult = false;
            try
            {
                var messageBoxParameters = new MessageBoxParameters { MessageText = text, MessageBoxButton = MessageBoxButton.YesNo, MessageBoxImage = MessageBoxImage.Information };
                ShowMessageBoxExt(messageBoxParameters, dialogId);

                finalResult = messageBoxParameters.MessageBoxResult == MessageBoxResult.Yes;
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ShowConfirmationMessageBox", e);
            }

            return finalResult;
        }

        #region SysCloseMessageBox

        private WinApiMenu.SysCloseShortcut _menuSysCloseShortcut;

        /// <summary>
        /// The shortcut helper is created once from the window handle. It is removed while drawing
        /// and restored in every other state.
        /// </summary>
        private void SetSysCloseShortcutOnConnectionStateChange()
        {
	        try
	        {
		        if (_menuSysCloseShortcut == null)
		        {
			        _menuSysCloseShortcut = new WinApiMenu.SysCloseShortcut(Handle);
		        }

		        if (_outgoingConnection.State == SioState.Draw)
		        {
					_menuSysCloseShortcut.Remove();
				}
				else
				{
					_menuSysCloseShortcut.Restore();
				}
			}
	        catch (Exception e)
	        {
		        Logger.Error($"{ClsName}.SetSysCloseShortcutOnConnectionStateChange", e);
	        }
        }

		#endregion

		#endregion

		#region Unattended Access Disconnect

		private readonly UnattendedAccessDisconnectUi _unattendedAccessDisconnectUi;
		public UnattendedAccessDisconnectUi UnattendedAccessDisconnectUi { get { return _unattendedAccessDisconnectUi; } }

		/// <summary>
		/// Opens the disconnect-mode dialog, passing false.
		/// </summary>
		private void ChangeUaDisconnectMode(object emptyObject)
		{
			_unattendedAccessDisconnectUi.SetModeDialog(false);
		}
        #endregion

        #region Server Input Control

        private readonly ServerInputControlUi _serverInputControlUi;
		public ServerInputControlUi ServerInputControlUi { get { return _serverInputControlUi; } }

        #endregion

        #region Audio Devices

        /// <summary>
        /// Created on first read. StopAudioDevicesControl terminates it and drops it, so a later
        /// read creates a fresh one.
        /// </summary>
        private AudioDevicesVM _audioDevices;
        public AudioDevicesVM AudioDevices
        {
            get
            {
                if (_audioDevices == null)
                {
                    _audioDevices = new AudioDevicesVM();
                }

                return _audioDevices;
            }
        }

        private void StopAudioDevicesControl()
        {
            _audioDevices?.Terminate();
            _audioDevices = null;
        }

		#endregion

		#region SessionRecording

		private SessionRecordVM _sessionRecordVm;

        /// <summary>
        /// Created on first read as the client variant, with this view model as owner. OnSetImage
        /// and OnCloseConnection switch automatic recording on and off through it.
        /// </summary>
        public SessionRecordVM SessionRecordVM
        {
            get
            {
                if (_sessionRecordVm == null)
                {
                    _sessionRecordVm = new SessionRecordClientVM(this);
                }

                return _sessionRecordVm;
            }
        }

        /// <summary>
        /// Recording state reported by the server. It adds the recording marker to the title.
        /// </summary>
        private bool _isSessionRecordingOn;

        /// <summary>
        /// False when no handler is set.
        /// </summary>
        public bool SessionRecordingInProgress => _eventsHandler is {SessionRecordingInProgress: true};

        public bool SessionRecordingStartEnabled(out string message)
        {
            message = null;
            return true;
        }

        /// <summary>
        /// Runs on the UI thread. It shows the recording notification and rebuilds the title.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = false)]
        public void OnServerVideoRecorderState(bool inProgress)
        {
            WpfHelper.InvokeMethod(() =>
            {
                _isSessionRecordingOn = inProgress;
				NotificationWindow.ShowRecordNotification(_outgoingConnection.DisplayComputerName(), inProgress);

				SetTitle();
            }, false);
        }

        /// <summary>
        /// Does nothing while no handler is set.
        /// </summary>
        public void ToggleSessionRecording()
        {
            if (_eventsHandler == null)
            {
                return;
            }

            _eventsHandler.ToggleSessionRecording();
        }
		#endregion

		#region CommandLine
		private OutgoingCommandLineVM _commandLineVm;

		/// <summary>
		/// Created on first read. Other members use the backing field directly and need this getter
		/// to have run first.
		/// </summary>
		public OutgoingCommandLineVM CommandLineVM
		{
			get
			{
				if (_commandLineVm == null)
				{
					_commandLineVm = new OutgoingCommandLineVM(this);
				}

				return _commandLineVm;
			}
		}
		#endregion CommandLine

		/// <summary>
		/// Callers change the shared config first and call this last. When a full update is
		/// expected, the redraw state is set here and cleared by the next frame in OnSetImage.
		/// </summary>
		private void SendConfigChangeRequest(bool fullScreenUpdateExpected)
        {
            if (fullScreenUpdateExpected)
            {
                SetServerRedrawInProgress(true);
            }

            _eventsHandler.OnConfigChangeRequest();
        }

        private void RetryConnection()
        {
            _eventsHandler?.RetryConnection();
        }

        public OutgoingConnection GetOutgoingConnection()
        {
            return _outgoingConnection;
        }

        public int GetAlienConnectionsCount()
        {
			return _alienConnectionsCount;
        }

        public IDisplayEventsHandler GetEventsHandler()
        {
            return _eventsHandler;
        }

        public Window GetOwnerWindow()
        {
            return OwnerWindow;
        }

        public bool GetImageStretched()
        {
            return ImageStretchEnabled;
        }

        public bool GetIsControlEnabled()
        {
            return IsControlEnabled;
        }

        public string GetTitleBase()
        {
            return _titleBase;
        }

        /// <summary>
        /// Lets a sub-window cycle to the next monitor's window, starting from its own monitor
        /// index.
        /// </summary>
        public void ToggleMonitorWindow(int callerMonitorIndex)
        {
            ToggleMonitorWindowCore(callerMonitorIndex);
        }

        public System.Collections.ObjectModel.ObservableCollection<MonitorParameters> GetMonitors()
        {
            return Monitors;
        }

        #region ManageConnections

        /// <summary>
        /// Off in meeting mode and for managed connections.
        /// </summary>
        public bool ThisComputerCredentialsEnabled
        {
            get { return !IsMeetingMode && (_outgoingConnection == null || !_outgoingConnection.IsManaged); }
        }

        /// <summary>
        /// Before the menu is first initialized it is enabled subject to meeting and managed rules.
        /// After that it also needs at least one menu item.
        /// </summary>
        public bool ManageConnectionsCommandEnabled
        {
	        get { return !IsMeetingMode && (_outgoingConnection == null || !_outgoingConnection.IsManaged) && (!_manageConnectionsMenuInitialized || ManageConnectionsMenuVM.MenuItemsSource.Count > 0); }
		}

        private ManageConnectionsMenuVM _manageConnectionsMenuVm;

        public ManageConnectionsMenuVM ManageConnectionsMenuVM
        {
            get
            {
                if (_manageConnectionsMenuVm == null)
                {
                    _manageConnectionsMenuVm = new ManageConnectionsMenuVM
                    {
                        StartNewConnection = () =>
                        {
                            _eventsHandler.StartNewOutgoingConnection();
						},
                        SwitchRoles = SendSwitchRolesGeneralRequest,
                        ActivateConnectionWindow = (clientId) =>
                        {
                            _eventsHandler.ActivateConnectionWindow(clientId);
                        }
                    };
                }

                return _manageConnectionsMenuVm;
            }
        }

		private bool _manageConnectionsMenuInitialized;

		/// <summary>
		/// Runs on the UI thread. The menu gets the handler's outgoing connections, this client id
		/// and whether switching roles is allowed.
		/// </summary>
		public void InitManageConnectionsMenu()
        {
	        WpfHelper.InvokeMethod(() =>
	        {
		        _manageConnectionsMenuInitialized = true;
				ManageConnectionsMenuVM.Init(_eventsHandler.GetOutgoingConnections(false), _outgoingConnection.ClientId, true, SwitchRolesEnabled);
				OnPropertyChanged(nameof(ManageConnectionsCommandEnabled));
			}, false);
        }

        /// <summary>
        /// Requires no secure desktop, server support, no command-line mode and no quick-support
        /// identity or hardware id.
        /// </summary>
        private bool SwitchRolesEnabled
        {
            get { return !IsOnSecureDesktop && _outgoingConnection.ServerIdentity.VersionInfo.SupportsSwitchRolesGeneral(_outgoingConnection.ServerIdentity.SystemInfo.SystemId)
                                             && !_outgoingConnection.Unattended.CommandLineMode.IsSet
                                             && !_outgoingConnection.ServerIdentity.MibeLorUserIdentity.IsQuickSupport
                                             && !HardwareId.IsQuickSupportModeHid(_outgoingConnection.ServerIdentity.MibeLorUserIdentity.HardwareId); }
        }
        #endregion ManageConnections

        #region Options
        /// <summary>
        /// Opens the outgoing-connection options page through the handler. Does nothing without a
        /// handler.
        /// </summary>
        public void ShowOptions(bool overrideManagedLimitations)
        {
            _eventsHandler?.ShowOptions(null, typeof(OutConnOptionsControl), overrideManagedLimitations);
        }
        #endregion Options

        /// <summary>
        /// Does nothing while CloseArgs is Default. Otherwise the window closes on the UI thread
        /// after a 250 ms delay.
        /// </summary>
        private void ConditionalClose()
        {
            if (CloseArgs == OutConnDisplayTerminateArgs.Default)
            {
                return;
            }

            Task.Delay(250).ContinueWith(
                                         t => WpfHelper.InvokeMethod(() => { OwnerWindow.Close(); }, false));
        }

        public DialogWindowVM GetActiveDialogWindowVm
        {
            get
            {
                return this;
            }
        }

        #region ChangeBackgroundColor
        /// <summary>
        /// Sub-windows are recoloured only when the base class reports that the colour changed.
        /// </summary>
        private void ChangeBackgroundColor()
        {
            if (base.ChangeBackgroundColor())
            {
                _subWindowItems.SetBackgroundColor(BackgroundColor);
            }
        }
        #endregion

        #region ResetPersonalization

        /// <summary>
        /// The reset always pushes the resulting background colour to the sub-windows.
        /// </summary>
        private void ResetPersonalization()
        {
            base.ResetPersonalization();
            _subWindowItems.SetBackgroundColor(BackgroundColor);
        }

        #endregion

        /// <summary>
        /// Registers a controller, builds the box on the UI thread and blocks the caller until the
        /// box closes or is aborted, then removes the controller. The result is read from the
        /// parameters object afterwards.
        /// </summary>
        private void ShowMessageBoxExt(MessageBoxParameters parameters, string dialogId)
		{
			ConfirmationDialogController controller = _dialogControllers.Add(DialogControllerClientId, dialogId);

			WpfHelper.InvokeMethod(() =>
			{
				try
				{
					parameters.OwnerWindow = OwnerWindow;

					PrepareMessageBox(parameters, out var vm, out var control, out var dialog);

					parameters.ActionOnClose = o =>
					{
						controller.Completed();
					};

					// An abort presses Cancel, or OK when no Cancel button is visible. That way an
					// aborted box still closes and completes its controller.
					var abortCommand = vm.CancelButtonCommand;
					if (vm.CancelButtonVisibility != Visibility.Visible)
					{
						abortCommand = vm.OkButtonCommand;
					}

					controller.SetAbortDelegate(() => abortCommand.Execute(null));
					ShowMessageBox(vm, control, dialog);
				}
				catch (Exception e)
				{
					Logger.Error($"{ClsName}.{dialogId}", e);
				}
			}, false);

			controller.Wait();
			_dialogControllers.Remove(controller);
		}


        #region FileTransfer

        /// <summary>
        /// File transfer UI assigned from outside this view model.
        /// </summary>
        private FileTransferUiClient _fileTransferUi;
        public FileTransferUiClient FileTransferUi
        {
	        get { return _fileTransferUi; }
	        set
	        {
		        _fileTransferUi = value;
		        OnPropertyChanged(nameof(FileTransferUi));
	        }
        }
        #endregion FileTransfer

    }
}
