using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using TorbeRo.Shared.WPF.Controls;
using GalroLio.Client;
using GalroLio.Common;
using GalroLio.Common.Screen;
using GalroLio.Common.WebRtc;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.WinApi;
using GalroLio.CorpServices;
using GalroLio.CorpServices.Activation;
using static GalroLio.CorpServices.CorpOsObjects;
using GalroLio.FileTransfer;
using GalroLio.Log;
using GalroLio.Server;
using GalroLio.Wpf.Controls;
using GalroLio.Wpf.Controls.InConnection;
using GalroLio.Wpf.Controls.Invitations;
using GalroLio.Wpf.Controls.Meeting;
using GalroLio.Wpf.Controls.Options;
using GalroLio.Wpf.Dialogs;
using GalroLio.Wpf.Shared.WPF.Controls;
using GalroLio.Wpf.Utils;
using GalroLio.Wpf.ViewModel.Activation;
using GalroLio.Wpf.ViewModel.InConnection;
using GalroLio.Wpf.ViewModel.Invitations;
using GalroLio.Wpf.ViewModel.Meeting;
using GalroLio.Wpf.ViewModel.Options;
using GalroLio.WinApi;
using Clipboard = System.Windows.Clipboard;


namespace GalroLio.Wpf.ViewModel
{
    #region ConnectionControlVM

    [System.Reflection.Obfuscation]
    public class ConnectionControlVM :
      DialogWindowVM, ICoreServerEventsHandler, IInvitationsService, IModalControls, IAppNotifyIconOwner, ISelectMonitor, IOutConnectionControlEventsHandler, IOutConnectionStartersEventsHandler,  ISessionRecordVmOwner, IChatControlVmOwner, IPasswordContainerVm, IFileTransferUiServerEventsHandler {
    #region Vars

    private const string ClsName = "ConnectionControlVM";
    private const long EndSessionCritical = 0x40000000;
    private readonly CopyServerCredentialsVM _copyServerCredentialsVm = new CopyServerCredentialsVM();
    public delegate void OnWindowsSessionEndDelegate();
    public OnWindowsSessionEndDelegate OnWindowsSessionEnd;
    private WinApiClipboardEvents _clipboardEvents;
    private ExternalRequests _externalRequests;
    private BaseDialog _chatDialog;
    private ChatControl _chatControl;
    private RaChats _chats;
    private IncomingConnectionWindow _incomingConnectionWindow;
    private AutoExpandPanel _meetingIncomingConnectionWindow;
    private Invitation _activeMeeting;
    private string _serverId;
    private Visibility _serverIdVisibility;
    private string _password;
    private string _formattedPassword;
    private OutConnectionControlVM _outConnectionControlVm;
    private bool _isEncryptConnection = RaConfig.Instance.ServerConfig.IsEncryptionRequired;
    private SioState _serverState;
    private string _serverError;
    private string _serverDisconnectReason;
    private ICoreServerControl _coreServer;
    private RaReconnectionControl _reconnectionControl;
    private ClientConnectionInfoVMCollection<IncomingConnectionInfoVM> _incomingConnections = new ClientConnectionInfoVMCollection<IncomingConnectionInfoVM>();
    private int _incomingConnectionsCount;
    private ClientConnectionInfoVMCollection<IncomingConnectionInfoVM> _visibleConnections = new ClientConnectionInfoVMCollection<IncomingConnectionInfoVM>();
    private int _visibleConnectionsCount;
    private bool _isMenuOpen;
    private ConnectionMode _connectionMode;
    private UserControl _meetingsControl;
    private ModalControlsVM _modalControlsHelper;
    private OutgoingConnectionStarters _outgoingConnectionStarters;
    private int _outgoingConnectionsCount;
    private SolidColorBrush _controlBorderBrush = new SolidColorBrush(Colors.Transparent);
    private LogoffControlWindow _logoffControlWindow;
    private Timer _onReleaseLicenseTimer;
    private bool _isClosingConfirmed;
    private readonly ConfirmationDialogControllers _inConnDialogControllers = new ConfirmationDialogControllers();
    private const string ControlRequestDlgId = "ControlRequest";
    private const string SwitchRolesGeneralRequestDlgId = "SwitchRolesGeneralRequest";
    private const string ConfirmConnectionDlgId = "ConfirmConnection";
    private readonly object _refreshServerInfoLocker = new object();
    private volatile bool _reconnectInProgress;
    private NewOutConnectionVM _newOutConnectionVm;
    private Timer _closeGeneralInConnectionsTimer;
    private bool _isOnSecureDesktop = AppState.Instance.OnSecureDesktop;
    private OutgoingConnection _outConnectionToRate;
    private readonly AppNotifyIcon _appNotifyIcon;
    private bool _chatWindowIsShown;
    private readonly InvitationsService _invitationsService;
    private bool _isPresenterMode;
    private bool _isMeetingChatPanelExpanded = true;
    private RaConfigChanges _delayedConfigChanges;
    private ScreenConfig _meetingScreenConfig;
    private WindowInfo _meetingSelectedWindow;
    private SelectMonitorVM _selectMonitorHelper;
    private SelectApplicationControlVM _selectMeetingApplicationControlVm;
    private bool _changeClientControlModeEnabled;
    private SessionRecordVM _sessionRecordVm;
    private ExternalNotificationsVM _externalNotificationsVm;
    private ManageConnectionsMenuVM _manageConnectionsMenuVm;
    private bool _manageConnectionsMenuInitialized;
    private readonly Dictionary<string, FileTransferUiServer> _fileTransfersUi = new Dictionary<string, FileTransferUiServer>();
    private readonly FinalModalDialogsController _finalDialogsController = new FinalModalDialogsController();
    private const string RateConnectionDlgId = "RateConnection";
    private bool? _msAuthorizeCommandEnabled;

    #endregion Vars

    #region GUI Content


    #region ServerId

    public string ServerId {
      get {
        return _serverId;
      }
      set {
        _serverId = value;
        OnPropertyChanged("ServerId");
        OnPropertyChanged("FormattedServerId");
        OnPropertyChanged("ServerIdAccessibleName");
        // Credentials are pushed whenever the id or password changes. A null starter set is
        // skipped before clients are initialised.
        UpdateServerCredentials();
        ServerIdVisibility = string.IsNullOrEmpty(_serverId) ? Visibility.Hidden : Visibility.Visible;
      }
    }
    public string FormattedServerId {
      get {
        return RaServerConfig.FormatId(ServerId);
      }
    }

    public Visibility ServerIdVisibility {
      get {
        return _serverIdVisibility;
      }
      set {
        _serverIdVisibility = value;
        OnPropertyChanged("ServerIdVisibility");
      }
    }

    public string ServerIdAccessibleName {
      get {
        return Properties.Resources.strComputerId + " " + ServerId;
      }
    }

    #endregion ServerId

    #region Password

    public string Password {
      get {
        return _password;
      }
      set {
        // Unchanged values return early, so the credentials are not pushed again.
        if (_password != value) {
          _password = value;
          OnPropertyChanged("Password");
          OnPropertyChanged("PasswordAccessibleName");
          UpdateServerCredentials();
          FormattedPassword = RaPinCode.Format(value);
        }
      }
    }

    public string FormattedPassword {
      get {
        return _formattedPassword;
      }
      set {
        _formattedPassword = value;
        OnPropertyChanged("FormattedPassword");
      }
    }

    public string PasswordAccessibleName {
      get {
        return Properties.Resources.strPin + " " + Password;
      }
    }

    public CopyServerCredentialsVM CopyServerCredentialsVM {
      get {
        return _copyServerCredentialsVm;
      }
    }

    private void UpdateServerCredentials() {
      var credentials = new ServerCredentials {Id = ServerId, Password = Password};
      _outgoingConnectionStarters?.SetServerCredentials(credentials);
      _copyServerCredentialsVm.SetCredentials(credentials);
    }

    #endregion Password


    #region EncryptionRequired

    public bool IsEncryptConnection {
      get {
        return _isEncryptConnection;
      }
      set {
        // The setting is written to the config and the field together. It is not saved here.
        RaConfig.Instance.ServerConfig.IsEncryptionRequired = _isEncryptConnection = value;
        OnPropertyChanged("IsEncryptConnection");
      }
    }

    public string ServerRsaPublicKeyBase64 { get; set; }

    /// <summary>
    /// Existing sessions are closed before the server key pair is replaced, then the identity shown
    /// is refreshed.
    /// </summary>
    public void GenerateServerStandaloneRsaParameters() {
      CloseAllIncomingConnections(false);
      _coreServer.GenerateStandaloneRsaParameters();
      RefreshServerInfo();
    }

    private void ResetServerPassword() {
      _coreServer?.ResetPassword();
    }

    /// <summary>
    /// Create or get a control to connect with an outgoing connection
    /// </summary>
    public OutConnectionControlVM OutConnectionControlVM {
      get {
        if (_outConnectionControlVm == null) {
          _outConnectionControlVm = new OutConnectionControlVM();
          _outConnectionControlVm.SetEventsHandler(this);
        }
        return _outConnectionControlVm;
      }
    }

    /// <summary>
    /// Connect to specified remote server
    /// </summary>
    public void Connect() {
      ConnectToRemoteServer();
    }

    public void ConnectToMeeting(string meetingId) {
      StartWithInvitation.Instance.InitFromString(meetingId);
      StartWithInvitation.Instance.Type = InvitationType.Meeting;
      StartWithInvitation.Instance.Mode = StartWithParameter.StartMode.Gui;
      _coreServer.ResolveInvitation(StartWithInvitation.Instance.InvitationId);
      SetConnectionMode(ConnectionMode.Meetings);
    }



    #endregion EncryptionRequired

    #region IModalControls

    /// <summary>
    /// Returns link to IModalControls interface used for modal controls management
    /// </summary>
    public IModalControls GetModalControls() {
      return this;
    }

    /// <summary>
    /// Returns link to View (Window) used for special purposes (selecting folder, applying to modal controls etc)
    /// </summary>
    public Window GetOwnerWindow() {
      return OwnerWindow;
    }


    #endregion IModalControls

    #region ServerState

    /// <summary>
    /// StateText
    /// </summary>
    public SioState ServerState {
      get {
        return _serverState;
      }
      set {
        _serverState = value;
        OnPropertyChanged("ServerState");
        OnPropertyChanged("IsOtherControlVisibilityAndConnection"); // to kick change OtherControlVisibility
      }
    }

    public ICoreServerControl CoreServer {
      get {
        return _coreServer;
      }
    }

    #endregion ServerState

    #region IncomingConnectionsInfo

    public ClientConnectionInfoVMCollection<IncomingConnectionInfoVM> IncomingConnections {
      get {
        return _incomingConnections;
      }
      set {
        _incomingConnections = value;
        OnPropertyChanged("IncomingConnections");
      }
    }


    public int IncomingConnectionsCount {
      get {
        return _incomingConnectionsCount;
      }
      set {
        _incomingConnectionsCount = value;
        OnPropertyChanged("IncomingConnectionsCount");
        OnPropertyChanged("WindowStyle");
      }
    }

    #endregion IncomingConnectionsInfo

    #region VisibleConnections

    public ClientConnectionInfoVMCollection<IncomingConnectionInfoVM> VisibleConnections {
      get {
        return _visibleConnections;
      }
      set {
        _visibleConnections = value;
        OnPropertyChanged("VisibleConnections");
      }
    }

    public int VisibleConnectionsCount {
      get {
        return _visibleConnectionsCount;
      }
      set {
        _visibleConnectionsCount = value;
        OnPropertyChanged("VisibleConnectionsCount");
        OnPropertyChanged("WindowStyle");
      }
    }

    #endregion VisibleConnections

    public string VersionInfo {
      get {
        return RaConfigStatic.BuildText(Properties.Resources.lblBuild_Text);
      }
    }

    public SolidColorBrush ControlBorderBrush {
      get {
        return _controlBorderBrush;
      }
      set {
        _controlBorderBrush = value;
        OnPropertyChanged("ControlBorderBrush");
      }
    }

    public bool IsMenuOpen {
      get {
        return _isMenuOpen;
      }
      set {
        _isMenuOpen = value;
        OnPropertyChanged("IsMenuOpen");
      }
    }

    /// <summary>
    /// Toggles the main control's enabled state along with the menu.
    /// </summary>
    public void ToggleMenuOpen() {
      IsMenuOpen = !IsMenuOpen;
      // In quick support mode the bottom half of dialogs are hidden by modal controls mask.
      // To prevent this situation hide maskCover
      ModalControls.IsMainControlEnabled = !ModalControls.IsMainControlEnabled;
    }

    public ConnectionMode ConnectionMode {
      get {
        return _connectionMode;
      }
      set {
        _connectionMode = value;
        OnPropertyChanged("ConnectionMode");
        OnPropertyChanged("RemoteControlModeMenuText");
      }
    }

    public UserControl MeetingsControl {
      get {
        return _meetingsControl;
      }
      set {
        _meetingsControl = value;
        OnPropertyChanged("MeetingsControl");
      }
    }

    public ModalControlsVM ModalControls {
      get {
        if (_modalControlsHelper == null) {
          _modalControlsHelper = new ModalControlsVM {IsShowAsDialog = GalroLioConfig.IsQuickSupport, DialogWindowVM = this};
          _modalControlsHelper.BeforeShow += (sender, args) => {
            // In QS mode we can open modal windows while sub-control menu is open, so close it
            IsMenuOpen = false;
          };
        }
        return _modalControlsHelper;
      }
    }

    public Visibility DebugVisibility {
      get {
        return Visibility.Collapsed;
      }
    }

    public int OutgoingConnectionsCount {
      get {
        return _outgoingConnectionsCount;
      }
      set {
        _outgoingConnectionsCount = value;
        OnPropertyChanged("OutgoingConnectionsCount");
      }
    }

    #region Commands

    public CustomCommand MenuExitCommand { get; protected set; }

    public ICommand MenuOptionsCommand { get; protected set; }

    public ICommand MenuOptionsFromIncomingConnectionWindowCommand { get; protected set; }

    public CustomCommand MenuToggleAlwaysOnTopCommand { get; protected set; }

    public ICommand ServerReconnectCommand { get; protected set; }
    public ICommand ShowServerErrorCommand { get; protected set; }
    public ICommand MenuChatCommand { get; protected set; }

    public ICommand MenuGenerateInvitationCommand { get; protected set; }
    public ICommand MenuGenerateMeetingInvitationCommand { get; protected set; }
    public ICommand ShowSecurityOptionsCommand { get; protected set; }
    public ICommand LoginAttemptsBlockedCommand { get; protected set; }
    public ICommand ResetServerPasswordCommand { get; protected set; }
    public ICommand ShowProxyOptionsCommand { get; protected set; }
    public ICommand MsAuthorizeCommand { get; protected set; }
    public ICommand ConnectWithInvitationLinkCommand { get; protected set; }
    public ICommand ShowAddressBookCommand { get; protected set; }
    public ICommand JoinMeetingCommand { get; protected set; }
    public ICommand DisconnectAllIncomingConnectionsCommand { get; protected set; }
    public ICommand CloseMeetingCommand { get; protected set; }
    public ICommand ShowSelectMeetingApplicationCommand { get; protected set; }
    public ICommand DeleteSpecificRemoteServerIdCommand { get; protected set; }
    public ICommand RunVideoPlayerCommand { get; protected set; }
    public ICommand DebugCommand { get; protected set; }

    #endregion Commands

    #region DialogWindowVM impl

    public override string WindowConfigName {
      get {
        return "MainWindow";
      }
    }

    public override bool SaveWindowLocation {
      get {
        // in QS mode main control is set as dialog's UserControl (not External.xaml as in UA app mode)
        return ((((DialogWindow) OwnerWindow).UserControl as FrameworkElement).Name == "mainControl");
      }
    }

    public override bool SaveWindowSize {
      get {
        return false;
      }
    }

    public override ResizeMode ResizeMode {
      get {
        return ResizeMode.CanMinimize;
      }
    }

    public override Visibility MinimizeButtonVisibility {
        get {
            return Visibility.Visible;
        }
    }

    public override bool AllowDocking {
      get {
        return true;
      }
    }

    public override Window OwnerWindow {
      get {
        return base.OwnerWindow;
      }
      set {
        try {
          base.OwnerWindow = value;
          if (Handle != IntPtr.Zero) {
            Source = HwndSource.FromHwnd(Handle);
          }
          HookWndProc();
        } catch (Exception e) {
          Logger.Error(ClsName + ".OwnerWindow.Set", e);
        }
      }
    }

    public override string Title {
      get {
        return RaLicenseDependantConfigStatic.ProductDisplayNameWithLicense;
      }
    }

    private void HookWndProc() {
      try {
        Source?.AddHook(WndProc);
        _logoffControlWindow = new LogoffControlWindow {
          QueryEndSessionWndProc = WndProcQueryEndSessionMessage
        };
        _logoffControlWindow.Show();
      } catch (Exception e) {
        Logger.Error(ClsName + ".HookWndProc", e);
      }
    }

    private void UnhookWndProc() {
      try {
        _logoffControlWindow?.Close();
        Source?.RemoveHook(WndProc);
      } catch (Exception e) {
        Logger.Error(ClsName + ".UnhookWndProc", e);
      }
    }

    private IntPtr WndProc(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
      try {
        if (WinApiClipboardEvents.IsClipboardUpdateMessage(msg)) {
          WndProcClipboardUpdateMessage(wParam, lParam);
        } else if (msg == WinApiCommon.WmSysCommand) {
          WndProcSysCommandMessage(wParam, lParam, ref handled);
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".WndProc", e);
      }
      return IntPtr.Zero;
    }

    /// <summary>
    /// Local clipboard changes are forwarded to both the incoming server and the outgoing
    /// connections. Nothing is sent until ContinueLoading has created the clipboard listener.
    /// </summary>
    private void WndProcClipboardUpdateMessage(IntPtr wParam, IntPtr lParam) {
      if (_clipboardEvents == null) {
        return;
      }
      RaClipboardData data;
      if (!ClipboardDataHelper.OnLocalClipboardChange(out data)) {
        return;
      }
      _coreServer?.SendLocalClipboardData(data);
      _outgoingConnectionStarters?.SendLocalClipboardData(data);
    }

    /// <summary>
    /// SC_CLOSE and SC_MINIMIZE are first offered to the tray icon. handled is true only when it
    /// takes them.
    /// </summary>
    private void WndProcSysCommandMessage(IntPtr wParam, IntPtr lParam, ref bool handled) {
      // This should be first, because ShutDown event may be called
      if (wParam == (IntPtr) WinApiCommon.ScClose) {
        handled = _appNotifyIcon.ProcessSysClose();
      } else if (wParam == (IntPtr) WinApiCommon.ScMinimize) {
        handled = _appNotifyIcon.ProcessMinimize();
      }
    }

    /// <summary>
    /// Handles WM_QUERYENDSESSION, which comes through the separate LogoffControlWindow hooked in
    /// HookWndProc. It always returns 1 and sets handled, so the session is never held back: all
    /// cleanup has to finish inside this call, before Windows goes on. The order is fixed: classify
    /// the request, then run Terminate, then raise OnWindowsSessionEnd, then remove the block
    /// reason, and only then close the windows.
    /// </summary>
    private IntPtr WndProcQueryEndSessionMessage(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
      Logger.Notice($"{ClsName} WM_QUERYENDSESSION({lParam}) detected");
      // Both flags are set before anything else. Closing reads SystemEndSessionRequested and then
      // skips the exit confirmation and the trial prompt, and skips its own Terminate call because
      // this handler already runs it.
      AppState.Instance.SystemEndSessionRequested = true;
      AppState.Instance.AppShutdownInProgress = true;
      // A zero lParam, or no lParam at all, is treated as a full system shutdown. Any other value
      // is read as a set of ENDSESSION_* bit flags.
      long lParamV = 0; // ENDSESSION_CLOSEAPP as well as default for unknown values
      if (lParam != IntPtr.Zero) {
        lParamV = (long) lParam;
      }

      bool isShutdownContext;
      // A critical end-session (0x40000000) counts as a shutdown only while the secure desktop is
      // shown. Otherwise it falls through to the logoff or unspecified branches.
      if (lParamV == 0 || ((lParamV == EndSessionCritical) && IsOnSecureDesktop)) {
        // some actions on Windows shutdown
        isShutdownContext = true;
        // The block reason is registered before connections are torn down, so Windows can show why
        // the app is still busy. It is destroyed only after Terminate has returned.
        ProcessShutdownControl.ShutdownBlockReasonCreate(Handle, "Handling existing connections...");
        OnWindowsShutdownRequest();
      } else {
        isShutdownContext = false;
        // A bitwise test, because lParam can carry several ENDSESSION flags at once. The logoff
        // bit alone is enough to choose the logoff path.
        if ((lParamV & (long) WinApiCommon.EndSessionFlags.EndSessionLogoff) == (long) WinApiCommon.EndSessionFlags.EndSessionLogoff) {
          OnWindowsSessionLogoff();
        } else {
          OnWindowsSessionUnspecifiedTermination();
        }
      }
      // Terminate runs here and not in Closing. By the time the window closes,
      // SystemEndSessionRequested makes Closing return early.
      Terminate();
      OnWindowsSessionEnd?.Invoke();
      if (isShutdownContext) {
        ProcessShutdownControl.ShutdownBlockReasonDestroy(Handle);
      }
      // The windows are closed through the dispatcher because this handler can be entered outside
      // the normal window message flow.
      WpfHelper.InvokeMethod(ShutdownApp_CloseWindows);
      handled = true;
      return (IntPtr) 1;
    }

    /// <summary>
    /// For a system shutdown, the external service is told only when unattended access is on.
    /// Incoming sessions are cut with the OS-restart reason code only when the server runs inside
    /// this process; an external server keeps serving its own clients.
    /// </summary>
    private void OnWindowsShutdownRequest() {
      Logger.Notice("ConnectionControlVM.OnWindowsShutdownRequest");
      if (RaConfig.Instance.ServerConfig.UnattendedAccessEnabled) {
        RaServiceClient.Instance.OnWindowsShutdownRequest();
      }
      if (_coreServer == null || !_coreServer.IsExternal) {
        // If not started as service terminate connections
        TerminateIncomingConnections(RaClientDisconnectReasonCode.OsRestart);
      }
    }

    /// <summary>
    /// Logoff handling applies only to a plain external-server instance, as
    /// WindowsSessionLogoffHandlingEnabled decides. When no incoming sessions remain,
    /// CloseAllIncomingConnections runs so that the remote access settings take effect at session
    /// end. When sessions are still active, nothing is done here.
    /// </summary>
    private void OnWindowsSessionLogoff() {
      if (WindowsSessionLogoffHandlingEnabled()) {
        Logger.Notice($"{ClsName}.OnWindowsSessionLogoff, active connections count={IncomingConnectionsCount}");
        if (IncomingConnectionsCount <= 0) {
          // apply remote access settings on session termination
          CloseAllIncomingConnections(false);
          return;
        }
      } else {
        Logger.Notice("ConnectionControlVM.OnWindowsSessionLogoff, unspecified");
        OnWindowsSessionUnspecifiedTermination();
      }
    }

    /// <summary>
    /// Secure desktop, presenter mode, quick support and an in-process server all turn off
    /// dedicated logoff handling. Those cases are then treated as an unspecified termination.
    /// </summary>
    private bool WindowsSessionLogoffHandlingEnabled() {
      if (AppState.Instance.OnSecureDesktop) {
        return false;
      }
      if (IsPresenterMode) {
        return false;
      }
      if (GalroLioConfig.IsQuickSupport) {
        return false;
      }
      if (_coreServer == null || !_coreServer.IsExternal) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Only quick support stops the running service on an unspecified termination. Other modes
    /// leave the service alone.
    /// </summary>
    private void OnWindowsSessionUnspecifiedTermination() {
      if (GalroLioConfig.IsQuickSupport && RaServiceClient.ServiceIsRunning()) {
        RaServiceClient.Instance.StopService();
      }
    }

    private void ManageLicense() {
      WpfHelper.InvokeMethod(delegate() {
        MainMenuVM.Instance.MenuManageLicenseCommand.Execute(this);
      });
    }

    public void OnActivationInfoUpdated(object sender, EventArgs args) {
      try {
        OnPropertyChanged("Title");
        MainMenuVM.Instance.OnPropertyChanged(null);
        RaConfig.Instance.ClientConfig.ServersList.MaxItemsToStore = RaLicensedConfig.AddressBookMaxItems;
        // adjust promo control visibility
        var ownerDialog = (DialogWindow)OwnerWindow;
        if (ownerDialog.IsLoadCompleted) {
          ownerDialog.PromoEnabled = EvalPromoEnabled();
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".OnActivationInfoUpdated", e);
      }
    }

    private bool EvalPromoEnabled() {
      // Managed app always hides promo control
      return GalroLioConfig.IsManaged || GalroLioConfig.IsStandaloneRunAsManaged ? false : !RaLicense.Instance.IsProMode;
    }

    /// <summary>
    /// The 500 ms one-shot timer disposes itself, then asks for activation again. A cancel exits,
    /// and a success refreshes the licence state.
    /// </summary>
    public void OnLicenseReleased() {
      _onReleaseLicenseTimer = new Timer((state) => {
        _onReleaseLicenseTimer.Dispose();
        WpfHelper.InvokeMethod(delegate () {
          // Show Activation dialog again and re-init this window
          MainMenuVM.Instance.ManageLicense(this, false, delegate(bool cancelled) {
            if (cancelled) {
              ShutdownApp("not activated");
            } else {
              RaLicense.Instance.ActivationInfoUpdated();
            }
          });
        });

      }, null, 500, Timeout.Infinite);
    }

    /// <summary>
    /// The order matters: clients must exist before a command-line connect, and the server starts
    /// after that. The window is shown only when it need not stay hidden and no command-line
    /// connection was started.
    /// </summary>
    private void ContinueLoading() {
      if (OwnerWindowMustBeAlwaysHidden()) {
        HideOwnerWindow();
      }
      ((DialogWindow)OwnerWindow).PromoEnabled = EvalPromoEnabled();
      _clipboardEvents = new WinApiClipboardEvents(Handle);
      InitExternalRequestsHandlers();
      SubscribeToLoginAttemptsUpdate();
      RaAudio.Enabled = !AppState.Instance.OnSecureDesktop;
      Task.Run(() => {
        Logger.Notice(RaAudio.Instance.GetDevicesInfo());
        Logger.Notice($"Monitors:\n{new CommonHelpers.SystemInfo.MonitorsInfo()}");
      });
      RaWebRtcControl.Instance.LogFileName = RaConfig.Instance.LoggerConfig.DirectWebRtcConnectionsFullLogFileName(true);
      InitChat();
      InitClients();
      bool clientStarted = false;
      if (StartWithSpecifiedServer.Instance.ToBeUsed()) {
        clientStarted = true;
        RaConfig.Instance.EnableOutgoingConnections();
        ConnectToRemoteServer();
      }
      InitServer();
      RaConfig.Changed += configChanges => {
        OnOptionsSave(configChanges, false, null);
        SubscribeToLoginAttemptsUpdate();
      };
      if (!(OwnerWindowMustBeAlwaysHidden() || clientStarted)) {
        ShowOwnerWindow(true);
      }

      if (StartWithVideoFile.Instance.ToBeUsed) {
        StartWithVideoFile.Instance.ToBeUsed = false;
        RunVideoPlayer(StartWithVideoFile.Instance.RecordedFileName, true);
      }
    }

    public override void OnLoaded(object sender, RoutedEventArgs e) {
      try {
        OwnerWindow = (Window)sender;
        OwnerWindowVM = this;
        SetWindowColorStyle(ColorStyleFileName);
        OnActivationInfoUpdated(this, EventArgs.Empty);
        RaLicense.Instance.OnActivationInfoUpdated += OnActivationInfoUpdated;
        UserControl licenseDialog = null;
        if (AppState.Instance.LicenseDialogsEnabled()) {
          licenseDialog = LicenseHelperUi.GetInitialLicenseDialog();
        }
        if (!AppState.Instance.LicenseDialogsEnabled() || licenseDialog == null) {
          OwnerWindow.ShowInTaskbar = !AppState.Instance.OnSecureDesktop;
          ContinueLoading();
        } else {
          OwnerWindow.ShowInTaskbar = true;
          OwnerWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
          var licenseVm = (SelectActivationControlVM) licenseDialog.DataContext;
          // A cancelled activation marks the exit as an external request, so Closing skips its
          // prompts. On success, loading continues after 250 ms.
          licenseVm.Closed += (o, args) => {
            if (licenseVm.IsCancelled) {
              AppState.Instance.AppShutdownExternalRequestIsActive = true;
              ShutdownApp("not activated");
            } else {
              Task.Delay(250).ContinueWith((t) => {
                WpfHelper.InvokeMethod(() => {
                  RaLicense.Instance.ActivationInfoUpdated();
                  ContinueLoading();
                });
              });
            }
          };
          ModalControls.Show(new ModalControlItem {UserControl = licenseDialog});
        }
      } catch (Exception ex) {
        Logger.Error(ClsName + ".OnLoaded", ex);
      }
    }

    /// <summary>
    /// Prompts only for a close started by the user: an exit confirmation while connections exist,
    /// then the trial prompt. Choosing Buy cancels the close. At system end-session, Terminate has
    /// already run in the WM_QUERYENDSESSION handler.
    /// </summary>
    public override void Closing(object sender, CancelEventArgs e) {
      try {
        base.Closing(sender, e);
        bool isUserKilled = !AppState.Instance.SystemEndSessionRequested && !AppState.Instance.AppShutdownExternalRequestIsActive && !AppState.Instance.AppShutdownInInstallationContextInProgress;
        if (isUserKilled) {
          if (!_isClosingConfirmed && ConnectionsExist) {
            var mbParams = new MessageBoxParameters {
              MessageText = Properties.Resources.strExitConfirmation,
              MessageBoxButton = MessageBoxButton.YesNo,
              MessageBoxImage = MessageBoxImage.Warning,
              OwnerWindow = OwnerWindow
            };
            mbParams.ActionOnClose = o => {
              if (mbParams.MessageBoxResult == MessageBoxResult.Yes) {
                _isClosingConfirmed = true;
              }
            };
            ShowMessageBox(mbParams);
            e.Cancel = !_isClosingConfirmed;
            if (e.Cancel) {
              return;
            }
          }

          if (AppState.Instance.LicenseDialogsEnabled() && RaLicense.Instance.IsTrial && !((BaseLicenseActivation) RaLicense.Instance).IsFreeWare && (ModalControls.Count == 0)) {
            var mbParams = new MessageBoxParameters {
              MessageText = String.Format(Properties.Resources.strTrialExpiresMessage, ((BaseLicenseActivation) RaLicense.Instance).TrialDaysLeft()),
              MessageBoxButton = MessageBoxButton.OKCancel,
              MessageBoxImage = MessageBoxImage.Warning,
              OkText = Properties.Resources.btnBuy_Text,
              OwnerWindow = OwnerWindow
            };
            mbParams.ActionOnClose = o => {
              if (mbParams.MessageBoxResult == MessageBoxResult.OK) {
                GalroLio.CommonHelpers.CommonOsObjects.Web.GoToUrl(RaConfigStatic.BuyPage, false);
                e.Cancel = true;
              }
            };
            ShowMessageBox(mbParams);
            if (e.Cancel) {
              return;
            }
          }
        }
        if (AppState.Instance.SystemEndSessionRequested) {
          return;
        }

        Terminate();
      } catch (Exception ex) {
        Logger.Error(ClsName + ".Closing", ex);
      }
    }

    /// <summary>
    /// Each stage has its own try, so one failure does not skip the later releases. The window hook
    /// is removed first so no clipboard or system command message arrives while things are torn
    /// down.
    /// </summary>
    private void Terminate() {
      try {
        Logger.Notice("Application shutdown in progress");
        UnhookWndProc();

        RaLicense.Instance.OnActivationInfoUpdated -= OnActivationInfoUpdated;

        _clipboardEvents?.Dispose();
        _externalRequests?.Dispose();

        UnsubscribeFromLoginAttemptsUpdate();
        // An empty live list aborts every pending confirmation dialog, which releases its waiting
        // thread.
        _inConnDialogControllers.AbortDead(new List<string>());
        AwsGeoStatistics.Instance.Stop(); // just to be sure
        TerminateServer(false);
        TerminateClients();
        Logger.Notice("Application shutdown: [server] and clients terminated");
      } catch (Exception e) {
        Logger.Error(ClsName + ".Closing(1)", e);
      }

      try {
        RaAudio.Instance.StopSoundOut();
        RaAudio.Instance.SoundInEnabled = false;
        RaAudio.Instance.Terminate();
        Logger.Notice("Application shutdown: sound terminated");
      } catch (Exception e) {
        Logger.Error(ClsName + ".Closing(2)", e);
      }

      try {
        TerminateChat();
        NotificationWindow.CloseAll();
        GalroLio.FileTransfer.FileTransfer.Terminate();
        ClipboardFiles.Instance.Terminate();
        DragDropFiles.Instance.Terminate();
        Logger.Notice("Application shutdown: chat, notifications, file transfer, clipboard files, blackscreen terminated");
      } catch (Exception e) {
        Logger.Error(ClsName + ".Closing(3)", e);
      }

      try {
        CloseIncomingConnectionWindows(false);
        Logger.Notice("Application shutdown: in connection windows closed");
      } catch (Exception e) {
        Logger.Error(ClsName + ".Closing(4)", e);
      }

      try {
        _appNotifyIcon.Terminate();
        DebugLogFiles.Instance.Terminate();
        RaWebRtcControl.Instance.Terminate();
        AppState.Instance.OnAppShutdown();
        // close hosted processes
        VideoPlayersController.Instance.CloseAll();
        Logger.Notice("Application shutdown: completed");
      } catch (Exception e) {
        Logger.Error(ClsName + ".Closing(5)", e);
      }
    }

    private void InitExternalRequestsHandlers() {
      _externalRequests = new ExternalRequests(true);
      _externalRequests.OnExitRequest += restartContext => {
        if (restartContext) {
          AppState.Instance.AppRestartRequested = true;
        }
        ShutdownAppByExternalRequest("externalRequest");
      };
      _externalRequests.OnRestoreRequest += delegate {
        WpfHelper.InvokeMethod(RestoreOwnerWindow);
      };
      _externalRequests.OnPlayVideoFileRequest += videoFileName => {
        WpfHelper.InvokeMethod(() => {
          RunVideoPlayer(videoFileName, false);
        });
      };
      _externalRequests.OnStartWithSpecifiedServerRequest += OnStartWithSpecificServerRequest;
      _externalRequests.OnUpdateRequest += delegate {
        WpfHelper.InvokeMethod(() => {
          MainMenuVM.Instance.CheckForUpdate(this, AutoCompleteParams.Default);
        });
      };
      _externalRequests.OnGoAutoStartRequest += delegate (object o, EventArgs args) {
        GoAutoStart();
      };
      _externalRequests.OnCheckMsAuthRequest += delegate (object o, EventArgs args) {
        MsAuthorizeCommandEnabled = null;
      };
      _externalRequests.OnServiceStartedNotification += delegate (object o, EventArgs args) {
        OnServiceStarted();
      };
      _externalRequests.Start();
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void SioServerStateChanged(SioState state, string stateError, string disconnectReason) {
      if (state == SioState.Online) {
        // Server state changed from external request. To prevent delay in resolving process we start it again
        if (StartWithInvitation.Instance.ResolveRequired) {
          _coreServer.ResolveInvitation(StartWithInvitation.Instance.InvitationId);
        }
      }
      WpfHelper.InvokeMethod(delegate () {
        RefreshServerInfo(state, stateError, disconnectReason);
      });
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void SioServerIdentityChanged(SioServerIdentity identity) {
      WpfHelper.InvokeMethod(delegate () {
        RefreshServerIdentity(identity);
      });
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnClientLogin(string clientId) {
      _inConnDialogControllers.Abort(clientId, ConfirmConnectionDlgId);
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void IncomingConnectionsListChanged(List<IncomingConnection> activeIncomingConnections, bool forceShutdownCheck) {
      WpfHelper.InvokeMethod(delegate () {
        RefreshIncomingConnectionsList(activeIncomingConnections, forceShutdownCheck);
      });
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnShowMessageRequest(string message) {
      WpfHelper.InvokeMethod(delegate() {
        _appNotifyIcon.ShowBaloonTip(message);
        ShowMessageBox(new MessageBoxParameters {
          MessageText = message,
          Caption = Title,
          MessageBoxButton = MessageBoxButton.OK,
          MessageBoxImage = MessageBoxImage.Information
        });
      });
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public bool OnControlRequest(IncomingConnection incomingConnection, bool isManual) {
      bool result = false;
      try {
        if (incomingConnection.DuplicatesPreviousOne && !isManual) {
          result = true;
        } else {
          result = SimpleInConnectionConfirmationDialog(incomingConnection, ControlRequestDlgId, string.Format(Properties.Resources.strClientControlRequestConfirmation, incomingConnection.DisplayComputerName()));
        }
        if (result) {
          WpfHelper.InvokeMethod(delegate () {
            // Automatically set confined mode as not supported yet
            ((IncomingConnectionWindowVM) _incomingConnectionWindow.DataContext)
                .SetClientControlEnabled(_incomingConnections
                    .FirstOrDefault(item => { return item.ClientId == incomingConnection.ClientId; }));
          });
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".OnControlRequest", e);
      }
      return result;
    }

    /// <summary>
    /// Uses the first incoming session. SwitchRolesEnabled offers this only when exactly one
    /// session exists.
    /// </summary>
    private void SendSwitchRolesGeneralRequest() {
      try {
        _coreServer.SendSwitchRolesGeneralRequest(_incomingConnections.First().ClientId);
      } catch (Exception e) {
        Logger.Error(ClsName + ".SendSwitchRolesGeneralRequest", e);
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnSwitchRolesGeneralResponse(IncomingConnection incomingConnection, bool result, string serverId, string rsaPublicKeyBase64) {
      try {
        if (!result) {
          WpfHelper.InvokeMethod(delegate() {
            ShowMessageBox(new MessageBoxParameters {
              OwnerWindow = _incomingConnectionWindow,
              MessageText = Properties.Resources.strRemoteUserRejectedSwitchRolesGeneralRequest,
              MessageBoxButton = MessageBoxButton.OK,
              MessageBoxImage = MessageBoxImage.Information
            });
          });
        } else {
          // The host-to-client state is set before the sessions are closed.
          // ProcessIncomingConnectionsListChange then sees it and does not exit the app.
          AppState.Instance.SwitchRoles.HostToClient.Set(serverId, rsaPublicKeyBase64, incomingConnection.ClientId);
          CloseAllIncomingConnections(false);
          ConnectToRemoteServer();
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".OnSwitchRolesGeneralResponse", e);
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public string GetSwitchRolesPassword() {
      string pswd = null;
      if (AppState.Instance.SwitchRoles.ClientToHost.InProgress) {
        pswd = AppState.Instance.SwitchRoles.ClientToHost.Password;
        AppState.Instance.SwitchRoles.ClientToHost.Reset();
      }
      return pswd;
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void ResetClientToHostRolesSwitch() {
      if (AppState.Instance.SwitchRoles.ClientToHost.InProgress) {
        AppState.Instance.SwitchRoles.ClientToHost.Reset();
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public bool OnSwitchRolesGeneralRequest(IncomingConnection incomingConnection, string serverId, string rsaPublicKeyBase64) {
      bool result = false;
      try {
        result = SimpleInConnectionConfirmationDialog(incomingConnection, SwitchRolesGeneralRequestDlgId, string.Format(Properties.Resources.strSwitchRolesServerConfirmation, incomingConnection.DisplayComputerName()));
        if (result) {
          AppState.Instance.SwitchRoles.HostToClient.Set(serverId, rsaPublicKeyBase64, incomingConnection.ClientId);
        }
        // The response is sent before the local sessions are closed, so the peer receives it over
        // the still-open connection.
        _coreServer.SendSwitchRolesGeneralResponse(incomingConnection.ClientId, result);
        if (result) {
          CloseAllIncomingConnections(false);
          ConnectToRemoteServer();
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".OnSwitchRolesGeneralRequest", e);
      }
      return result;
    }

    /// <summary>
    /// Blocks the calling thread until the user answers or the dialog is aborted. The message box
    /// is built on the UI thread. result is set only from ActionOnClose, so an abort, which presses
    /// Cancel, or an exception while building the box both leave it false.
    /// </summary>
    private bool SimpleInConnectionConfirmationDialog(IncomingConnection incomingConnection, string dialogId, string confirmationText) {
      bool result = false;
      // The controller is keyed by client id and dialog id. OnClientLogin and AbortDead use these
      // keys to close a pending dialog once the client logs in or disappears.
      var controller = _inConnDialogControllers.Add(incomingConnection.ClientId, dialogId);
      WpfHelper.InvokeMethod(delegate() {
        try {
          var mbParams = new MessageBoxParameters {
            MessageText = confirmationText,
            Caption = Title,
            MessageBoxButton = MessageBoxButton.YesNo,
            MessageBoxImage = MessageBoxImage.Information,
            OwnerWindow = _incomingConnectionWindow
          };
          PrepareMessageBox(mbParams, out MessageBoxVM dataContext, out UserControl messageBoxControl, out BaseDialog messageBoxWindow);
          mbParams.ActionOnClose = delegate (object o) {
            result = dataContext.MessageBoxResult == MessageBoxResult.Yes;
            controller.Completed();
          };
          controller.SetAbortDelegate(() => {
            dataContext.CancelButtonCommand.Execute(null);
          });
          ShowMessageBox(dataContext, messageBoxControl, messageBoxWindow);
        } catch (Exception e) {
          Logger.Error(ClsName + "." + dialogId, e);
        }
      });
      // Wait returns after Completed, which is called from the close callback. The controller is
      // removed afterwards, so a later AbortDead cannot reach a dialog that is already finished.
      controller.Wait();
      _inConnDialogControllers.Remove(controller);
      return result;
    }

    /// <summary>
    /// Decides whether an incoming connection is accepted. Refusal reasons are checked in this
    /// order: an active outgoing connection while tunnel connections are off, then a reverse
    /// connection from a machine this app is already connected to (matched by hardware id).
    /// Meetings are accepted with control disabled. Everything else may need confirmation.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false)]
    public bool ConfirmIncomingConnection(IncomingConnection incomingConnection, out RaConnectionErrorCode connErrorCode, out string refusalMessage) {
      bool connectionAllowed = true;
      connErrorCode = RaConnectionErrorCode.NoError;
      refusalMessage = null;
      var needToConfirm = false;
      // Default control comes from the unattended request when one is set. Otherwise it comes from
      // the config default, and a meeting invitation always gets no control.
      incomingConnection.ControlEnabled = incomingConnection.Unattended.IsSet ? incomingConnection.Unattended.RequestControl : RaConfig.Instance.ServerConfig.DefaultClientControlEnabled && !incomingConnection.Invitation.IsMeetingSet;
      // Only the first connection of a session resets the shared-window selection, or applies the
      // meeting screen setup. Later connections keep what the first one set.
      if (_coreServer.GetActiveIncomingConnectionsCount() == 0) {
        if (!incomingConnection.Invitation.IsMeetingSet) {// clear selected window if not meeting
          _coreServer.SelectedWindow = null;
        } else {// apply meeting screen config
          ApplyMeetingScreenConfig();

        }
      }

      // Check behave on outgoing connections
      if (_outgoingConnectionsCount > 0 && !RaConfig.Instance.EnableTunnelConnections) {
        connectionAllowed = false;
        connErrorCode = RaConnectionErrorCode.ReverseIncomingConnectionsNotAllowed;
      } else if (_outgoingConnectionStarters.GetOutgoingConnections().Any(item => item.ServerIdentity.MibeLorUserIdentity.HardwareId == incomingConnection.ClientIdentity.MibeLorUserIdentity.HardwareId)) {
        // reverse connections are not allowed to itself
        connectionAllowed = false;
        connErrorCode = RaConnectionErrorCode.ConnectionRefused;
      } else if (incomingConnection.Invitation.IsMeetingSet) {
        // Disable control in meeting mode
        incomingConnection.ControlEnabled = false;
      } else {
        needToConfirm = true;
        // A reconnect that duplicates the previous session is confirmed again only if that machine
        // was last shared in selected-window mode. Otherwise it is let in silently.
        if (incomingConnection.DuplicatesPreviousOne) {
          needToConfirm = RaConfig.Instance.ServerConfig.LastConnectionsList.IsSelectedWindowMode(incomingConnection.ClientIdentity.MibeLorUserIdentity.HardwareId);
        }
        if (needToConfirm) {
          // Unattended connections skip the dialog unless their join mode asks for one. Attended
          // ones are confirmed in confirmation mode or bidirectional mode. They are also confirmed
          // whenever an outgoing connection exists, except during a client-to-host role switch.
          if (incomingConnection.Unattended.IsSet) {
            // Any unattended connection handled automatically excepts missed hardware ID when confirmation dialog should be shown.
            needToConfirm = incomingConnection.Unattended.JoinSessionMode.DialogModeIsSet;
          } else {
            // Show confirmation dialog also in MonitorAndControl mode if reverse connections exists.
            needToConfirm = RaConfig.Instance.ServerConfig.JoinSessionMode == JoinSessionMode.UserConfirmation ||
              RaConfig.Instance.ServerConfig.JoinSessionMode == JoinSessionMode.MonitorAndControl ||
              _outgoingConnectionsCount > 0 && !AppState.Instance.SwitchRoles.ClientToHost.InProgress;
          }
        }
        if (needToConfirm && !ConfirmIncomingConnectionDialog(incomingConnection, false, out refusalMessage)) {
          connectionAllowed = false;
          connErrorCode = RaConnectionErrorCode.ConnectionRefused;
        }
      }

      // A connection that was not confirmed arms the shutdown-after-last-connection request when
      // the config asks for it. A confirmed one leaves that choice to the dialog's
      // ShutdownAppOnDisconnect.
      if (!needToConfirm && RaConfig.Instance.ServerConfig.DefaultShutdownAppOnInConnectionsTerminate) {
        AppState.Instance.ActivateAppShutdownRequest();
      }

      return connectionAllowed;
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public bool ConfirmJoinSessionPinMode(IncomingConnection incomingConnection, out RaConnectionErrorCode connErrorCode, out string refusalMessage) {
      bool connectionAllowed = ConfirmIncomingConnectionDialog(incomingConnection, true, out refusalMessage);
      connErrorCode = connectionAllowed ? RaConnectionErrorCode.NoError : RaConnectionErrorCode.ConnectionRefused;
      return connectionAllowed;
    }

    /// <summary>
    /// Show confirmation dialog for new incoming connection
    /// </summary>
    /// <returns>True - accept incoming connection, setup screenShareRectangle and clientControlMode.</returns>
    private bool ConfirmIncomingConnectionDialog(IncomingConnection incomingConnection, bool pinMode, out string refusalMessage) {
      if (incomingConnection.Unattended.IsSet) {
        HideOwnerWindow();
      }
      bool result = true;
      refusalMessage = string.Empty;
      var controller = _inConnDialogControllers.Add(incomingConnection.ClientId, ConfirmConnectionDlgId);
      try {
        bool appNotifyIconVisibility = _appNotifyIcon.Visible;
        string refusalMessageBuffer = null;
        bool hideWindowOnDialogCompletion = false;
        WpfHelper.InvokeMethod(delegate () {
          try {
            var dialogControl = new InConnectionConfirmationControl();
            var dialogControlVm = (InConnectionConfirmationVM) dialogControl.DataContext;
            dialogControlVm.AutoClosePeriodSeconds = 60; //seconds
            dialogControlVm.Setup(incomingConnection, pinMode, this, _coreServer.GetActiveIncomingConnectionsCount() > 0, _coreServer.SelectedWindow);
            // With other sessions already active, or an unattended join mode, the dialog opens as
            // its own topmost window, because the main window may be hidden. Otherwise it opens as
            // a modal control inside the main window.
            bool modalDialogMode = _coreServer.GetActiveIncomingConnectionsCount() > 0 || incomingConnection.Unattended.JoinSessionMode.IsSet;
            dialogControlVm.Closed += delegate(object sender, EventArgs args) {
              ((DialogWindow)OwnerWindow).HideWarning();
              result = dialogControlVm.DialogResult.HasValue && dialogControlVm.DialogResult.Value;
              if (result && !pinMode) {
                if (!incomingConnection.Unattended.IsSet) {
                  // Full control is granted only when the whole screen is shared and full control
                  // is ticked. Sharing a single window always means view only.
                  incomingConnection.ControlEnabled = dialogControlVm.ShareEntireScreen && dialogControlVm.IsFullControl;
                }
                // setting/clearing SelectedEvent
                _coreServer.SelectedWindow = (WindowInfoBase)(dialogControlVm.ShareEntireScreen ? null : dialogControlVm.SelectedWindow.WindowInfo);
                RaConfig.Instance.ServerConfig.LastConnectionsList.Set(incomingConnection.ClientIdentity.MibeLorUserIdentity.HardwareId, !dialogControlVm.ShareEntireScreen);
                RaConfig.Instance.Save();
              }
              if (!result) {
                refusalMessageBuffer = dialogControlVm.EnterRefusalMessage.RefusalMessage;
              }
              if (!pinMode && dialogControlVm.ShutdownAppOnDisconnect) {
                AppState.Instance.ActivateAppShutdownRequest();
              }
              controller.Completed();
            };
            controller.SetAbortDelegate(() => {
              dialogControlVm.AbortCommand(pinMode);
            });
            ((DialogWindow)OwnerWindow).ShowWarning();
            if (!modalDialogMode) {
              // The window is restored first so that its visibility can be checked. If it had to
              // be made visible just for this dialog, it is hidden again after Wait returns.
              RestoreOwnerWindow(); // to get IsVisible=true
              if (OwnerWindow.Visibility != Visibility.Visible) {
                SetWindowVisibility(Visibility.Visible);
                hideWindowOnDialogCompletion = true;
              }
              // Bring dialog window to top as QS window is set as Topmost
              OwnerWindow.Topmost = true;
              OwnerWindow.Topmost = false;
              var modalControlItem = new ModalControlItem {UserControl = dialogControl};
              ModalControls.Show(modalControlItem);
            } else {
              var dlg = new BaseDialog {Topmost = true, ShowInTaskbar = true, UserControl = dialogControl};
              dlg.ShowDialog();
            }
          } catch (Exception e) {
            Logger.Error(ClsName + ".ConfirmIncomingConnectionDialog", e);
          }
        });
        controller.Wait();
        refusalMessage = refusalMessageBuffer;
        // The dialog may have hidden the tray icon. It is restored only if it was visible before.
        if (appNotifyIconVisibility && !_appNotifyIcon.Visible) {
          _appNotifyIcon.Restore();
        }
        if (hideWindowOnDialogCompletion) {
          HideOwnerWindow();
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".ConfirmIncomingConnectionsDialog", e);
      }
      _inConnDialogControllers.Remove(controller);
      return result;
    }

    public IFileSystemAccessor FileSystemAccessor {
      get {
        return null;
      }
    }


    #endregion DialogWindowVM impl

    #endregion GUI Content

    #region Testing purpose GUI logic stuff

    public ConnectionControlVM() {
      try {
        CancelButtonCommand = new CustomCommand(parameter => {
          // Process actions before shutdown
          // This is important, because ShutDown event may be called
          // and we can't set cancel=true on System shutdown event
          if (!_appNotifyIcon.ProcessSysClose()) {
            ShutdownApp("user called cancel command");
          }
        });

        MinimizeButtonCommand = new CustomCommand(parameter => {
          // Process actions before minimizing
          // Do not reconfigure WinApiSizeBorder.  This should avoid bugs in WinApi when minimizin and restoring window
          if (!_appNotifyIcon.ProcessMinimize()) {
            OwnerWindow.WindowState = WindowState.Minimized;
          }
        });

        MenuExitCommand = new CustomCommand(parameters => {
          ShutdownApp("user called exit command");
        }, Key.Q, ModifierKeys.Control);

        MenuChatCommand = new CustomCommand(parameters => {
          InvokeShowOrCloseChat(new ShowChatRequestEventArgs());
        });

        MenuGenerateInvitationCommand = new CustomCommand(parameters => {
          ModalControls.Show(new ModalControlItem {UserControl = _invitationsService.GetControlGenerateInvitation(InvitationType.Normal)});
        });

        MenuOptionsCommand = new CustomCommand(parameters => {
          ShowOptions(null, null, null, parameters.FromObject(false));
        });

        MenuOptionsFromIncomingConnectionWindowCommand = new CustomCommand(parameters => {
          ShowOptions(null, null, _incomingConnectionWindow, parameters.FromObject(false));
        });

        ShowSecurityOptionsCommand = new CustomCommand(parameter => {
          ShowOptions(null, typeof(SecurityOptionsControl));
        });

        LoginAttemptsBlockedCommand = new CustomCommand(ShowLoginAttemptsBlockedOptions);

        ShowProxyOptionsCommand = new CustomCommand(parameter => {
          ShowOptions(null, typeof(ProxySettingsControl));
        });

        MsAuthorizeCommand = new CustomCommand(parameter => {
          MsAuthorize();
        });

        ServerReconnectCommand = new CustomCommand(parameter => {
          ReconnectServer("GUI command");
        });

        ShowServerErrorCommand = new CustomCommand(parameter => {
          ShowServerError();
        });


        DebugCommand = new CustomCommand(parameter => {
          Debug();
        });

        MenuToggleAlwaysOnTopCommand = new CustomCommand(parameter => {
          Topmost = !Topmost;
        }, Key.A, ModifierKeys.Control);

        ConnectWithInvitationLinkCommand = new CustomCommand(parameter => {
          ConnectWithInvitationLink();
        });

        JoinMeetingCommand = new CustomCommand(parameter => {
          ConnectWithInvitationLink(true);
        });

        // On OK the id chosen in the address book becomes the id to connect to.
        ShowAddressBookCommand = new CustomCommand(parameter => {
          var addressBookControl = new AddressBookControl();
          var addressBookVm = (AddressBookControlVM) addressBookControl.DataContext;
          addressBookVm.Closed += (sender, args) => {
            if (addressBookVm.DialogResult == true && !string.IsNullOrEmpty(addressBookVm.InitialId)) {
              _outConnectionControlVm.RemoteServerId = addressBookVm.InitialId;
            }
          };
          ModalControls.Show(new ModalControlItem {UserControl = addressBookControl});
        });

        DisconnectAllIncomingConnectionsCommand = new CustomCommand(parameter => {
          CloseGeneralIncomingConnections(true);
        });

        // clipboard files
        ClipboardFiles.Instance.OnPasteRemoteFilesRequest = OnPasteRemoteFilesRequest;
        DragDropFiles.Instance.OnPasteRemoteFilesRequest = OnPasteRemoteFilesRequest;

        _invitationsService = new InvitationsService(this);
        MeetingsControl = _invitationsService.GetControlGenerateInvitation(InvitationType.Meeting);

        // Defined init work mode
        var defaultMode = ConnectionMode.AllowRemoteControl;
        if (RaConfig.Instance.ServerConfig.MeetingMode) {
          defaultMode = ConnectionMode.Meetings;
        } else if (RaConfig.Instance.ServerConfig.ControlRemoteComputer && OutgoingConnectionsCommandEnabled) {
          defaultMode = ConnectionMode.ControlRemoteComputer;
        }
        ConnectionMode = defaultMode;

        CloseMeetingCommand = new CustomCommand(parameter => {
          CloseMeeting(true);
        });
        ShowSelectMeetingApplicationCommand = new CustomCommand(owner => {
          SelectMeetingApplication(owner);
        });
        RunVideoPlayerCommand = new CustomCommand((emptyObject) => {
          RunVideoPlayer(null, false);
        });
        ResetServerPasswordCommand = new CustomCommand(delegate(object owner) {
          ResetServerPassword();
        });
        _appNotifyIcon = new AppNotifyIcon(this);
      } catch (Exception e) {
        Logger.Error(ClsName + ".Ctor", e);
      }
    }

    /// <summary>
    /// Leaving meeting mode also rewrites ControlRemoteComputer. Meeting mode keeps its stored
    /// value. Saved before the property is raised.
    /// </summary>
    public void SetConnectionMode(ConnectionMode state) {
      var meetingMode = state == ConnectionMode.Meetings;
      RaConfig.Instance.ServerConfig.MeetingMode = meetingMode;
      if (!meetingMode) {
        // IsRemoteControlModeEnabled can keep last value from meeting mode and invalid in current mode
        RaConfig.Instance.ServerConfig.ControlRemoteComputer = (state == ConnectionMode.ControlRemoteComputer);
      }
      RaConfig.Instance.Save();
      ConnectionMode = state;
    }

    #endregion Testing purpose GUI logic stuff

    #region OutConnection

    private void ShowServerError() {
      try {
        string message;
        if (!string.IsNullOrEmpty(_serverDisconnectReason)) {
          message = _serverDisconnectReason;
        } else {
          message = _serverError;
          if (string.IsNullOrEmpty(message)) {
            message = "Unknown error";
          }
        }
        ShowMessageBox(new MessageBoxParameters {
          MessageText = string.Format(Properties.Resources.strRemoteControlDisabled, message),
          Caption = Title,
          MessageBoxButton = MessageBoxButton.OK,
          MessageBoxImage = MessageBoxImage.Information
        });
      } catch (Exception e) {
        Logger.Error(ClsName + ".ShowServerError", e);
      }
    }

    /// <summary>
    /// Chooses the target in a fixed order: a pending invitation, then a command-line target
    /// server, then a host-to-client role switch, then the id typed in the UI. Failures are logged
    /// and the partly filled parameters are still returned, so callers must validate the id.
    /// </summary>
    private OutgoingConnection GetRemoteServerParameters() {
      var parameters = new OutgoingConnection {
        // set common client params
        // other are specific
      };
      try {
        if (StartWithInvitation.Instance.ToBeUsed()) {
          parameters.ServerIdentity.Credentials.Id = StartWithInvitation.Instance.ServerId;
          parameters.Invitation = new Invitation(StartWithInvitation.Instance.Type, StartWithInvitation.Instance.InvitationId);
        } else if (StartWithSpecifiedServer.Instance.ToBeUsed()) {
          parameters.IsManaged = StartWithSpecifiedServer.Instance.IsManaged;
          if (StartWithSpecifiedServer.Instance.IsManaged) {
            // A managed command-line connection arms shutdown, so the app exits once that
            // connection is gone.
            AppState.Instance.ActivateAppShutdownRequest(); // from admin
          }
          parameters.IsMbsEndpoint = StartWithSpecifiedServer.Instance.IsMbsEndpoint;
          parameters.ServerIdentity.Credentials.Id = StartWithSpecifiedServer.Instance.ServerId;
          parameters.ServerIdentity.RsaPublicKeyBase64 =
            StartWithSpecifiedServer.Instance.RsaPublicKeyBase64;
          // Managed targets and targets without general access connect as unattended.
          parameters.Unattended.IsSet = StartWithSpecifiedServer.Instance.IsManaged || !StartWithSpecifiedServer.Instance.IsGeneralAccess;
          parameters.Unattended.RequestControl = StartWithSpecifiedServer.Instance.RequestControl;
          parameters.Unattended.CommandLineMode = StartWithSpecifiedServer.Instance.AccessRequestArgs.CommandLineMode;
          parameters.Identity.ProviderInfo = StartWithSpecifiedServer.Instance.AccessRequestArgs.ProviderInfo;
          parameters.ServerIdentity.SystemInfo.ComputerName = StartWithSpecifiedServer.Instance.ComputerName;
        } else if (AppState.Instance.SwitchRoles.HostToClient.InProgress) {
          parameters.ServerIdentity.Credentials.Id = AppState.Instance.SwitchRoles.HostToClient.ServerId;
          parameters.ServerIdentity.Credentials.Password = AppState.Instance.SwitchRoles.HostToClient.Password;
          parameters.ServerIdentity.RsaPublicKeyBase64 = AppState.Instance.SwitchRoles.HostToClient.RsaPublicKeyBase64;
        } else {
          // The new-connection dialog's VM takes priority over the main control's VM. It is
          // cleared here so the next connect uses the main control again.
          var ctrlVm = _newOutConnectionVm != null ? _newOutConnectionVm.OutConnectionControlVM : _outConnectionControlVm;
          parameters.ServerIdentity.Credentials.Id = ctrlVm.RemoteServerId;
          parameters.Unattended.CommandLineMode = ctrlVm.CommandLineMode;
          _newOutConnectionVm = null; // thank you, no longer needed
          var connectionsVerificationItem = RaConfig.Instance.ClientConfig.ServersAddressBook.GetItem(ctrlVm.RemoteServerId);
          // A public key stored in the address book wins over the one entered in the UI.
          parameters.ServerIdentity.RsaPublicKey = connectionsVerificationItem != null ? connectionsVerificationItem.RsaPublicKeyBase64 : ctrlVm.RemoteServerRsaPublicKey;
          parameters.Unattended.IsSet = true;
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".GetRemoteServerParameters", e);
      }
      return parameters;
    }

    private void OnStartWithSpecificServerRequest(string[] commandLineArgs) {
      StartWithSpecifiedServer.Instance.Clear();
      StartWithSpecifiedServer.Instance.InitFromCommandLineArgs(commandLineArgs);
      if (StartWithSpecifiedServer.Instance.ToBeUsed()) {
        WpfHelper.InvokeMethod(() => {
          ConnectToRemoteServer();
        });
      }
    }

    private bool ValidateRemoteServerId(string serverId, Window ownerWindow) {
      string error;
      if (ownerWindow == null) {
        ownerWindow = OwnerWindow;
      }
      if (RaConfig.Instance.ServerConfig.IsValidRemoteId(serverId, out error)) {
        if (ActiveConnectionExists(serverId)) {
          error = Properties.Resources.strConnectionToThisComputerAlreadyExists;
        }
      }
      if (!string.IsNullOrEmpty(error)) {
        WpfHelper.InvokeMethod(() => {
          ShowMessageBox(new MessageBoxParameters {
            OwnerWindow = ownerWindow,
            MessageText = error,
            Caption = Title,
            MessageBoxButton = MessageBoxButton.OK,
            MessageBoxImage = MessageBoxImage.Warning
          });
        });
        return false;
      }
      return true;
    }

    private bool ActiveConnectionExists(string serverId) {
      return _outgoingConnectionStarters.GetOutgoingConnections().Any(item => item.ServerIdentity.Credentials.Id == serverId);
    }

    /// <summary>
    /// Connect to remote server from OutConnectionControlVM
    /// </summary>
    public void ConnectToRemoteServer(Window ownerWindow = null) {
      try {
        _finalDialogsController.CloseAll();
        if (ownerWindow == null) {
          ownerWindow = OwnerWindow;
        }
        if (_incomingConnectionsCount > 0 && !RaConfig.Instance.EnableTunnelConnections) {
          WpfHelper.InvokeMethod(() => {
            ShowMessageBox(new MessageBoxParameters {
              OwnerWindow = ownerWindow,
              MessageText = Properties.Resources.strCantEstablishOutConnWhenInExists,
              Caption = Title,
              MessageBoxButton = MessageBoxButton.OK,
              MessageBoxImage = MessageBoxImage.Information
            });
          });
          return;
        }
        var remoteServerParameters = GetRemoteServerParameters();
        // A target that came from a start-with parameter is marked used here and is not added to
        // the recent servers list. Only ids typed by the user are stored.
        var newOutConnection = !ClearSpecificConnectionModesUsedFlag();
        if (ValidateRemoteServerId(remoteServerParameters.ServerIdentity.Credentials.Id, ownerWindow)) {
          // add to servers history and save
          if (newOutConnection && RaConfig.Instance.ClientConfig.ServersList.Add(new RaClientServerItem(remoteServerParameters.ServerIdentity.Credentials.Id))) {
            RaConfig.Instance.Save();
            _outConnectionControlVm.InitRecentRemoteServersInfo(true);
            // First() relies on InitRecentRemoteServersInfo having just rebuilt the list with the
            // id that was added.
            _outConnectionControlVm.SelectedRemoteServer = _outConnectionControlVm.RecentRemoteServersInfo.First((item) => item.ServerInfo.Id == remoteServerParameters.ServerIdentity.Credentials.Id);
          }
          RaConfig.Instance.ClientConfig.ActiveServersList.Add(new RaClientServerItem(remoteServerParameters.ServerIdentity.Credentials.Id));
          HideOwnerWindow();
          WpfHelper.InvokeMethod(() => {
            _outgoingConnectionStarters.StartNew(remoteServerParameters, ownerWindow == null ? Handle : WpfHelper.GetWin32Window(ownerWindow).Handle);
          });
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".ConnectToRemoteServer", e);
      }
    }

    /// <summary>
    /// Returns true when a pending invitation or a command-line target was consumed, so that one
    /// start parameter drives exactly one connection.
    /// </summary>
    private bool ClearSpecificConnectionModesUsedFlag() {
      bool result = false;
      if (StartWithInvitation.Instance.ToBeUsed()) {
        StartWithInvitation.Instance.Used = true;
        result = true;
      } else if (StartWithSpecifiedServer.Instance.ToBeUsed()) {
        StartWithSpecifiedServer.Instance.Used = true; // Don't call Clear() -> required param in config
        result = true;
      }
      return result;
    }

    #endregion OutConnection

    #region ServerManagement

    /// <summary>
    /// Init and start server
    /// </summary>
    private void InitServer() {
      // An external server is chosen when the service is running. In auto-start mode with an
      // external server, the app attaches to the server already running for this Windows session
      // and pulls its state once. In every other case a server is started for the session. The
      // reconnection control exists only outside auto-start, and a failed start or attach goes
      // through it.
      try {
        _coreServer = CoreServerFactory.Create(RaServiceClient.ServiceIsRunning());
        Logger.Notice($"{ClsName}.InitServer {(_coreServer.IsExternal ? "external" : "local")}, AutoStart={AppState.Instance.AutoStart}");
        _coreServer.SetEventsHandler(this);
        _invitationsService.CoreServer = _coreServer;
        if (!AppState.Instance.AutoStart) {
          InitReconnectionControl();
        }
        var res = false;
        // Resolve
        if (AppState.Instance.AutoStart && _coreServer.IsExternal) {
          res = _coreServer.Attach(Process.GetCurrentProcess().SessionId);
          if (res) {
            WpfHelper.InvokeMethod(() => {
              // Init server params after start
              RefreshServerInfo();
              RefreshIncomingConnectionsList();
            });
          }
        } else {
          res = _coreServer.Start(Process.GetCurrentProcess().SessionId);
        }
        if (!res) {
          _reconnectionControl?.OnDisconnect();
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".InitServer", e);
      }
    }

    private void InitReconnectionControl() {
      if (_reconnectionControl == null) {
        _reconnectionControl = new RaReconnectionControl(false, () => {
          Logger.Notice("Server reconnection attempt...");
          ReconnectServer("accidental server disconnect", true);
        }, ClsName);
      }
    }

    private void TerminateReconnectionControl() {
      _reconnectionControl?.Stop();
      _reconnectionControl?.Dispose();
      _reconnectionControl = null;
    }

    /// <summary>
    /// A reconnect keeps the reconnection control alive. The server's Terminate gets true when
    /// reconnecting or when no incoming sessions remain. _coreServer is null afterwards, and
    /// null-checked callers rely on that.
    /// </summary>
    private void TerminateServer(bool reconnectContext) {
      try {
        if (!reconnectContext) {
          TerminateReconnectionControl();
        }
        if (_coreServer != null) {
          _coreServer.Terminate(reconnectContext || IncomingConnectionsCount == 0);
          _coreServer = null;
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".TerminateServer", e);
      }
    }

    /// <summary>
    /// The volatile flag drops overlapping requests, for example from the timer, the GUI and a
    /// service restart. An exception from InitServer leaves the flag set, which blocks later
    /// reconnects.
    /// </summary>
    private void ReconnectServer(string context, bool isAutomatic = false) {
      if (_reconnectInProgress) {
        return;
      }
      _reconnectInProgress = true;
      Logger.Notice("ConnectionControlVM.ReconnectServer: " + context);
      // A manual reconnect drops the automatic reconnection control. InitServer creates a new one
      // outside auto-start.
      if (!isAutomatic) {
        TerminateReconnectionControl();
      }
      TerminateServer(true);
      // do not handle exception here -> upper level
      InitServer();
      _reconnectInProgress = false;
    }

    #endregion ServerManagement

    #region ClientManagement

    /// <summary>
    /// Init clients
    /// </summary>
    private void InitClients() {
      try {
        _outgoingConnectionStarters = new OutgoingConnectionStarters(this);
      } catch (Exception e) {
        Logger.Error(ClsName + ".InitClients", e);
      }
    }

    private void TerminateClients() {
      _outgoingConnectionStarters?.StopAll();
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnOutConnectionsListChanged() {
      try {
        WpfHelper.InvokeMethod(RefreshOutgoingConnectionsList);
      } catch (Exception e) {
        Logger.Error(ClsName + ".OnOutConnectionsListChanged", e);
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnChatData(ChatDataEventArgs chatData) {
      if (chatData.ChatMessage != null) {
        OnChatMessage(chatData.ChatMessage);
      }
      if (chatData.ChatTypeNotification != null) {
        OnChatTypeNotification(chatData.ChatTypeNotification);
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnShowOrCloseChatRequest(ShowChatRequestEventArgs showChatRequest) {
      InvokeShowOrCloseChat(showChatRequest);
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnOutConnectionsDisplayTerminated(OutConnDisplayTerminateArgs args) {
      try {
        // Exits only when shutdown was requested, no connections remain and no role switch to host
        // is in progress. Before exiting, a pending connection rating is offered.
        if (AppState.Instance.AppShutdownRequestIsActive && !ConnectionsExist && !AppState.Instance.SwitchRoles.ClientToHost.InProgress) {
          RateOutgoingConnection();
          ShutdownApp("managed & last outgoing connection terminated");
        } else if (!AppState.Instance.AppShutdownInProgress) {
          ShowOwnerWindow();
          // No flags means a normal end, which may ask for a rating. A licence flag opens licence
          // management instead.
          if (args == OutConnDisplayTerminateArgs.No) {
            RateOutgoingConnection();
          } else if (args.HasFlag(OutConnDisplayTerminateArgs.ManageLicense)) {
            ManageLicense();
          }
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".OnOutConnectionsDisplayTerminated", e);
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnStartNewOutConnectionRequest(Window ownerWindow) {
      WpfHelper.InvokeMethod(() => {
        try {
          var newOutConnectionControl = new NewOutConnectionControl();
          _newOutConnectionVm = (NewOutConnectionVM) newOutConnectionControl.DataContext;
          _newOutConnectionVm.ValidateRemoteServerId = ValidateRemoteServerId;
          var modalControls = ownerWindow.DataContext as IModalControls;
          if (modalControls != null) {
            _newOutConnectionVm.ModalControlsOwnerWindow = ownerWindow;
            _newOutConnectionVm.Closed += (sender, args) => {
              OnNewOutConnectionDialogCompleted(ownerWindow);
            };
            modalControls.ModalControls.Show(new ModalControlItem {UserControl = newOutConnectionControl});
          } else {
            var dlg = new BaseDialog {UserControl = newOutConnectionControl, Owner = ownerWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner};
            dlg.ShowDialog();
            OnNewOutConnectionDialogCompleted(ownerWindow);
          }
        } catch (Exception e) {
          Logger.Error(ClsName + ".OnStartNewOutConnectionRequest", e);
          _newOutConnectionVm = null;
        }
      });
    }

    /// <summary>
    /// The VM is kept on confirm because GetRemoteServerParameters reads the typed id from it, then
    /// clears it.
    /// </summary>
    private void OnNewOutConnectionDialogCompleted(Window ownerWindow) {
      if (_newOutConnectionVm.Confirmed) {
        ConnectToRemoteServer(ownerWindow);
      } else {
        _newOutConnectionVm = null;
      }
    }

    #endregion ClientManagement

    #region Refresh Handlers

    private void RefreshServerInfo() {
      var state = SioState.Offline;
      if (_coreServer != null) {
        state = _coreServer.GetServerState(out _serverError, out _serverDisconnectReason);
      }
      RefreshServerInfo(state, _serverError, _serverDisconnectReason);
    }

    /// <summary>
    /// Serialised because it runs from server callbacks and from the UI. ServerState is set before
    /// the checks below, so stateChanged has to be computed first.
    /// </summary>
    private void RefreshServerInfo(SioState serverState, string stateError, string disconnectReason) {
      lock (_refreshServerInfoLocker) {
        try {
          bool stateChanged = ServerState != serverState;
          ServerState = serverState;
          _serverError = stateError;
          _serverDisconnectReason = disconnectReason;
          SioServerIdentity serverIdentity = null;
          if (ServerState == SioState.Online) {
            if (_coreServer != null) {
              serverIdentity = _coreServer.GetServerIdentity();
            }
          }
          // While connecting, the last shown id stays until an identity arrives. Any other
          // non-online state clears the id, PIN and key.
          if (ServerState == SioState.Connecting || ServerState == SioState.Online) {
            if (serverIdentity != null) {
              RefreshServerIdentity(serverIdentity);
            }
          } else {
            RefreshServerIdentity(null);
          }
          if (ServerState == SioState.Reconnecting || ServerState == SioState.Online) {
            if (stateChanged) {
              _reconnectionControl?.OnConnect();
            }
          } else if (ServerState == SioState.Offline && !AppState.Instance.AppShutdownInProgress) {
            int incomingConnectionsCountBeforeChanges = IncomingConnectionsCount;
            IncomingConnectionsCount = 0;
            ProcessIncomingConnectionsListChange(incomingConnectionsCountBeforeChanges);
            // If the external service has stopped, for example after sleep, the app reconnects
            // 3000 ms later. Otherwise a state change starts the reconnection control.
            if (_coreServer != null && _coreServer.IsExternal && !RaServiceClient.ServiceIsRunning()) {
              // reconnect server when service comes back from sleep
              Task.Delay(3000).ContinueWith(delayTask => ReconnectServer("service is not running anymore"));
            } else if (stateChanged) {
              _reconnectionControl?.OnDisconnect();
            }
          }
        } catch (Exception e) {
          Logger.Error(ClsName + ".RefreshServerInfo", e);
        }
      }
    }

    /// <summary>
    /// Refreshes GUI elements of this control with server's credentials info
    /// </summary>
    private void RefreshServerIdentity(SioServerIdentity serverIdentity) {
      if (serverIdentity == null) {
        ServerId = string.Empty;
        Password = string.Empty;
        ServerRsaPublicKeyBase64 = string.Empty;
      } else {
        ServerId = serverIdentity.Credentials.Id;
        Password = serverIdentity.Credentials.Password;
        ServerRsaPublicKeyBase64 = serverIdentity.RsaPublicKeyBase64;
      }
    }

    /// <summary>
    /// Rebuilds both lists from the server. VisibleConnections lists this machine first (presenter
    /// mode only) and then the connections sorted by BriefInfo. Sound state is carried over from
    /// the previous visible entries, so those must be read before the lists are cleared.
    /// </summary>
    private void RefreshIncomingConnectionsList(List<IncomingConnection> activeIncomingConnections = null, bool forceShutdownCheck = false) {
      try {
        var newIncomingConnectionsInfoVmList = new List<IncomingConnectionInfoVM>();
        IncomingConnectionInfoVM serverMachineInfo = null;
        if (_coreServer != null) {
          List<IncomingConnection> incomingConnections = activeIncomingConnections ?? _coreServer.GetActiveIncomingConnections();
          if (IsPresenterMode && _meetingIncomingConnectionWindow != null) {
            CreateMeetingParticipantsListUpdateNotifications(incomingConnections);
          }
          foreach (var connection in incomingConnections) {
            var soundState = GetVisibleConnectionSoundState(connection.ClientId, out bool canSpeak);
            newIncomingConnectionsInfoVmList.Add(new IncomingConnectionInfoVM(connection, _coreServer) {
              SoundState = soundState,
              CanSpeak = canSpeak
            });
          }
          if (IsPresenterMode) {
            var soundState = GetVisibleConnectionSoundState(null, out bool canSpeak);
            serverMachineInfo = new IncomingConnectionInfoVM(string.Format(Properties.Resources.strYourMachineName, RaConfig.Instance.GetComputerName())) {SoundState = soundState};
          }
        }

        List<IncomingConnectionInfoVM> newOrderedConnections = newIncomingConnectionsInfoVmList.ToList();

        int incomingConnectionsCountBeforeChanges = IncomingConnectionsCount;

        IncomingConnections.Clear();
        IncomingConnections.AddRange(newIncomingConnectionsInfoVmList);
        IncomingConnectionsCount = IncomingConnections.Count;

        VisibleConnections.Clear();
        if (serverMachineInfo != null) {
          VisibleConnections.Add(serverMachineInfo);
        }
        VisibleConnections.AddRange(newOrderedConnections.OrderBy(a => a.BriefInfo).ToList());
        VisibleConnectionsCount = VisibleConnections.Count;
        ProcessIncomingConnectionsListChange(incomingConnectionsCountBeforeChanges, forceShutdownCheck);
      } catch (Exception e) {
        Logger.Error(ClsName + ".RefreshIncomingConnectionsList", e);
      }
    }

    /// <summary>
    /// Acts on transitions of the incoming count, countBefore to the current count. Going 0 to n
    /// creates the chat, prevents power save and auto-starts recording. Going n to 0 clears the
    /// session state and applies delayed config. Repeated calls with no transition only refresh the
    /// windows.
    /// </summary>
    private void ProcessIncomingConnectionsListChange(int countBefore, bool forceShutdownCheck = false) {
      try {
        // Any pending confirmation dialog whose client is no longer listed is aborted, which
        // releases its waiting thread.
        _inConnDialogControllers.AbortDead(IncomingConnections.Select(item => item.ClientId).ToList());
        // An empty meeting that is online gets its chat restored, because CloseMeeting and the
        // previous session may have deleted it.
        if (IsPresenterMode && IncomingConnectionsCount == 0 && countBefore == 0 && _coreServer != null && _coreServer.GetServerState() == SioState.Online) {
          // Restore chat for empty meeting
          string restoredMeetingChatId = RaChatId.Encode(ServerId, IsPresenterMode ? _activeMeeting.Id : string.Empty);
          if (!_chats.ChatExists(restoredMeetingChatId)) {
            _chats.AddChat(restoredMeetingChatId);
            _chatControl.SelectChat(restoredMeetingChatId);
          }
        }
        if (IncomingConnectionsCount > 0 && countBefore == 0) {
          // Select monitors for meeting
          if (_coreServer != null && IsPresenterMode) {
            SelectMonitor.SetMonitorsOnServerForMeeting(_coreServer.GetScreenConfig());
          }
          // It is first incoming connection. Create and select incoming chat
          string chatId = RaChatId.Encode(ServerId, IsPresenterMode ? _activeMeeting.Id : string.Empty);
          _chats.AddChat(chatId);
          _chatControl.SelectChat(chatId);
          SessionRecordVM.AutoToggleSessionRecording(true);
        } else if (IncomingConnectionsCount == 0 && countBefore > 0) {
          // Last incoming connection has gone. Delete incoming chat data
          if (!IsPresenterMode) {
            DeleteChatData();
          }
          TerminateFileTransferUi();
          if (!IsPresenterMode) {
            RaAudio.Instance.StopSoundOut();
          }
          SessionRecordVM.AutoToggleSessionRecording(false);
          ApplyDelayedConfigChanges();
        }
        // If waiting for shutdown and no active connections
        bool shutdown = false;
        // forceShutdownCheck lets the server ask for the exit test without a transition. A
        // host-to-client role switch always suppresses shutdown, because the app must survive to
        // connect back. Quick support restarts the inactivity timer instead.
        if (((IncomingConnectionsCount == 0 && countBefore > 0) || forceShutdownCheck)) {
          if (AppState.Instance.SwitchRoles.HostToClient.InProgress) {
            shutdown = false; // Role switching to client mode
            AppState.Instance.SwitchRoles.HostToClient.Reset();
          } else if (GalroLioConfig.IsQuickSupport) {
            _externalRequests.InitInactivityControl();
          } else {
            shutdown = (AppState.Instance.AppShutdownRequestIsActive && !ConnectionsExist);
          }
        }
        if (!IsPresenterMode) {
          if (IncomingConnectionsCount > 0) {
            HideOwnerWindow();
            ShowIncomingConnectionWindow();
            EvalChangeClientControlEnabled();
            if (_incomingConnectionWindow != null) {
              ((IncomingConnectionWindowVM) _incomingConnectionWindow.DataContext).OnRefreshIncomingConnections();
            }
          } else if (!shutdown) {
            CloseChatWindow();
            NotificationWindow.CloseAll();
            CloseIncomingConnectionWindow();
            if (!OwnerWindowMustBeAlwaysHidden() && !_appNotifyIcon.Visible && OwnerWindow.Visibility != Visibility.Visible) {
              ShowOwnerWindow();
            }
            // A service start that was postponed while sessions were active is handled now.
            if (AppState.Instance.ServiceStartProcessingRequested) { // Previously registered delayed server service started
              OnServiceStarted();
            }
          }
        }
        if (IncomingConnectionsCount > 0 && countBefore == 0) {
          CommonHelpers.CommonOsObjects.SysState.PreventPowerSave();
        }
        if (IncomingConnectionsCount == 0 && countBefore > 0) {
          CommonHelpers.CommonOsObjects.SysState.RestorePowerSave();
        }
        if (shutdown) {
          ShutdownApp("(config || ua) && last incoming connection terminated");
        } else {
          // Inactivity control runs only while no connection of either kind exists.
          _externalRequests.InactivityControlEnabled = !ConnectionsExist;
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".ProcessIncomingConnectionsListChange", e);
      }
    }

    /// <summary>
    /// Keeps the sound state already shown. An unknown client starts muted. A null client id means
    /// this machine, which follows whether recorded sound output is enabled.
    /// </summary>
    private RaSoundState GetVisibleConnectionSoundState(string clientId, out bool canSpeak) {
      canSpeak = true;
      IncomingConnectionInfoVM entry = VisibleConnections?.FirstOrDefault(item => item.Match(clientId));
      if (entry == null) {
        if (!string.IsNullOrEmpty(clientId)) {
          return RaSoundState.Muted;
        }
        return RaAudio.Instance.RecordedSoundOutEnabled ? RaSoundState.Speaker : RaSoundState.Muted;
      }
      canSpeak = entry.CanSpeak;
      return entry.SoundState;
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void SetVisibleConnectionSoundState(string clientId, RaSoundState soundState) {
      if (VisibleConnections == null) {
        return;
      }
      IncomingConnectionInfoVM entry = VisibleConnections.FirstOrDefault(item => item.Match(clientId));
      if (entry != null) {
        entry.SoundState = soundState;
      }
    }

    /// <summary>
    /// Empty on purpose.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnRestartAppRequest(int dstSessionId) {
      // Not applicable to external Ra app
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnEnsureAppRequest(int dstSessionId) {
      // Not applicable to external Ra app
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnUpdateSessionRequest() {
      // Not applicable to external Ra app
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void SetStopScreenOperationsParameters(StopScreenOperationsParameters stopScreenOperationsParameters) {
      AppState.Instance.WindowsSessionModificationsOnAppShutdownEnabled = stopScreenOperationsParameters.WindowsSessionModificationsOnAppShutdownEnabled;
    }

    public void SetVisibleConnectionIsTypingInChat(string clientId, bool startedButStopped) {
      if (VisibleConnections == null) {
        return;
      }
      var entry = VisibleConnections.FirstOrDefault(item => item.Match(clientId));
      if (entry != null) {
        entry.IsTypingInChat = startedButStopped;
      }
    }

    /// <summary>
    /// Compares the new server list with the listed participants to announce joins and leaves. It
    /// must run before VisibleConnections is rebuilt.
    /// </summary>
    private void CreateMeetingParticipantsListUpdateNotifications(List<IncomingConnection> activeConnections) {
      var updates = new List<List<object>>();
      foreach (var connection in activeConnections) {
        if (!VisibleConnections.Any(item => !item.IsServer && item.ClientId == connection.ClientId)) {
          updates.Add(new List<object> {connection.DisplayComputerName(), true});
        }
      }
      foreach (var connection in VisibleConnections.Where(item => !item.IsServer)) {
        if (activeConnections.All(item => item.ClientId != connection.ClientId)) {
          updates.Add(new List<object> {connection.Core.DisplayComputerName(), false});
        }
      }
      WpfHelper.InvokeMethod(() => {
        foreach (var update in updates) {
          NotificationWindow.ShowSimpleNotification(NotificationWindowPriority.Normal, "OrganizeMeetingPicture", update[0].ToString(), (bool) update[1] ? Properties.Resources.strJoinedMeeting : Properties.Resources.strLeftMeeting);
        }
      });
    }

    private bool OwnerWindowMustBeAlwaysHidden() {
      return (GalroLioConfig.IsManaged && !RaConfig.Instance.ManagedSystemConfig.AllowGui) || AppState.Instance.AutoStart;
    }

    #endregion Refresh Handlers

    #region Managing of windows

    #region IncommingConnectionWindow

    /// <summary>
    /// Presenter mode closes the whole meeting. Otherwise only the connection window is closed;
    /// sessions are not disconnected here.
    /// </summary>
    private void CloseIncomingConnectionWindows(bool fromGui) {
      if (IsPresenterMode) {
        CloseMeeting(fromGui);
      } else {
        CloseIncomingConnectionWindow();
      }
    }

    private void ShowIncomingConnectionWindow() {
      try {
        if (IsOnSecureDesktop) {
          return;
        }
        if (_incomingConnectionWindow == null) {
          _incomingConnectionWindow = new IncomingConnectionWindow {Owner = OwnerWindow};
          ((IncomingConnectionWindowVM) _incomingConnectionWindow.DataContext).ConnectionControlVM = this;
        }
        InitManageConnectionsMenu();
        _incomingConnectionWindow.Show();

      } catch (Exception e) {
        Logger.Error(ClsName + ".ShowIncomingConnectionWindow", e);
      }
    }

    /// <summary>
    /// CloseEnabled lets the window accept the close. The screen state returns to the app-wide
    /// secure desktop value.
    /// </summary>
    private void CloseIncomingConnectionWindow() {
      DisposeCloseGeneralConnectionsTimer();
      if (_incomingConnectionWindow != null && _incomingConnectionWindow.IsLoaded) {
        ((IncomingConnectionWindowVM) _incomingConnectionWindow.DataContext).CloseEnabled = true;
        _incomingConnectionWindow.Close();
      }
      _incomingConnectionWindow = null;
      SetDefaultScreenState();
    }

    #endregion IncommingConnectionWindow

    public void CloseAllIncomingConnections(bool fromGui) {
      if (IsPresenterMode) {
        CloseMeeting(fromGui);
      } else {
        CloseGeneralIncomingConnections(fromGui);
      }
    }

    /// <summary>
    /// When called from the GUI, asks first and keeps the auto-hide panel open while the question
    /// is shown. After a yes, the order is: refresh the list, delete the chat, remove the
    /// invitation, close the window, disconnect clients. IsPresenterMode is cleared last, because
    /// the earlier steps read it to choose the meeting chat id.
    /// </summary>
    private void CloseMeeting(bool fromGui) {
      WpfHelper.InvokeMethod(delegate () {
        try {
          if (fromGui) {
            // Keep meeting window if message box with confirmation appears under mouse cursor
            _meetingIncomingConnectionWindow.KeepWindowOpen = true;
            var mbParams = new MessageBoxParameters {
              OwnerWindow = _meetingIncomingConnectionWindow,
              MessageText = Properties.Resources.strStopMeetingConfirmation,
              MessageBoxButton = MessageBoxButton.YesNo,
              MessageBoxImage = MessageBoxImage.Question
            };
            ShowMessageBox(mbParams);
            _meetingIncomingConnectionWindow.KeepWindowOpen = false;
            if (mbParams.MessageBoxResult != MessageBoxResult.Yes) {
              return;
            }
          }
          RefreshIncomingConnectionsList(null, false);
          DeleteChatData();
          NotificationWindow.CloseAll();
          TerminateActiveMeeting();
          if (_meetingIncomingConnectionWindow != null && _meetingIncomingConnectionWindow.IsLoaded) {
            ((IncomingConnectionWindowVM) _meetingIncomingConnectionWindow.UserControl.DataContext).CloseEnabled = true;
            _meetingIncomingConnectionWindow.Close();
          }
          _meetingIncomingConnectionWindow = null;
          TerminateIncomingConnections();
          if (!AppState.Instance.AppShutdownInProgress) {
            ShowOwnerWindow();
          }
          IsPresenterMode = false;
          RaAudio.Instance.StopSoundOut();
        } catch (Exception e) {
          Logger.Error(ClsName + ".CloseMeeting", e);
        }
      });
    }

    /// <summary>
    /// Clients are disconnected at once. A GUI request then shows a wait cursor, and the UI is
    /// cleared only after a single 10000 ms timer, so reconnecting clients are not fought in a
    /// tight loop. A second request while the timer runs only disconnects again.
    /// </summary>
    private void CloseGeneralIncomingConnections(bool fromGui) {
      try {
        TerminateIncomingConnections();
        // The 10000 ms delay is how long the in-connection UI shows a wait state after a GUI
        // disconnect.
        if (fromGui) { // Slow down close all incoming connections from GUI to prevent from exploiting CPU resource on reconnecting
          WpfHelper.InvokeMethod(delegate () {
            if (_incomingConnectionWindow != null) {
              _incomingConnectionWindow.Cursor = Cursors.Wait;
            }
          });
          if (_closeGeneralInConnectionsTimer != null) {
            return;
          }
          _closeGeneralInConnectionsTimer = new Timer(CloseGeneralInConnectionsTimerCallback, null, 10000, Timeout.Infinite);
        }
      } catch (Exception e) {
        Logger.Error($"{ClsName}.CloseGeneralIncomingConnections({fromGui})", e);
      }
    }

    /// <summary>
    /// Runs on a timer thread. It clears the lists itself and then processes the transition on the
    /// UI thread as a last disconnect.
    /// </summary>
    private void CloseGeneralInConnectionsTimerCallback(object state) {
      int countBefore;
      try {
        DisposeCloseGeneralConnectionsTimer();
        countBefore = IncomingConnectionsCount;
        IncomingConnections.Clear();
        IncomingConnectionsCount = 0;
        VisibleConnections.Clear();
        WpfHelper.InvokeMethod(delegate() {
          ProcessIncomingConnectionsListChange(countBefore);
        });
      } catch (Exception e) {
        Logger.Error(ClsName + ".CloseGeneralInConnectionsTimerCallback", e);
      }
    }

    private void DisposeCloseGeneralConnectionsTimer() {
      if (_closeGeneralInConnectionsTimer == null) {
        return;
      }
      try {
        _closeGeneralInConnectionsTimer.Change(Timeout.Infinite, Timeout.Infinite);
        _closeGeneralInConnectionsTimer.Dispose();
      } catch (Exception) {
        // ignored
      }
      _closeGeneralInConnectionsTimer = null;
    }

    private void TerminateIncomingConnections(RaClientDisconnectReasonCode disconnectReasonCode = RaClientDisconnectReasonCode.WinSessionTerminationOrCtrlAltDelPressed) {
      try {
        if (_coreServer == null) {
          return;
        }
        _coreServer.DisconnectAllClients(disconnectReasonCode);
      } catch (Exception e) {
        Logger.Error(ClsName + ".TerminateIncomingConnections", e);
      }
    }

    public void TerminateIncomingConnection(string clientId) {
      try {
        _coreServer.DisconnectClient(clientId, RaClientDisconnectReasonCode.WinSessionTerminationOrCtrlAltDelPressed);
      } catch (Exception e) {
        Logger.Error(ClsName + ".TerminateIncomingConnection", e);
      }
    }

    /// <summary>
    /// Counts only logged-in or connected outgoing sessions. Computer names are saved to the
    /// history lists except for managed targets. A connection going offline saves and closes its
    /// chat, and it is queued for rating at most once, because Rated is set.
    /// </summary>
    private void RefreshOutgoingConnectionsList() {
      try {
        int count = 0;
        foreach (var outgoingConnection in _outgoingConnectionStarters.GetOutgoingConnections(false)) {
          if (outgoingConnection.State == SioState.LoggedIn || outgoingConnection.State == SioState.Connected) {
            count++;
            if (!outgoingConnection.IsManaged) {
              if (RaConfig.Instance.ClientConfig.ServersList.UpdateComputerName(outgoingConnection.ServerIdentity.Credentials.Id, outgoingConnection.ServerIdentity.SystemInfo.ComputerName) ||
                  RaConfig.Instance.ClientConfig.ServersAddressBook.UpdateComputerName(outgoingConnection.ServerIdentity.Credentials.Id, outgoingConnection.ServerIdentity.SystemInfo.ComputerName)) {
                RaConfig.Instance.Save();
                _outConnectionControlVm.InitRecentRemoteServersInfo(true);
              }
            }
            RaConfig.Instance.ClientConfig.ActiveServersList.UpdateComputerName(outgoingConnection.ServerIdentity.Credentials.Id, outgoingConnection.DisplayComputerName());
          }

          if (outgoingConnection.State == SioState.LoggedIn) {
            // Select chat
            string restoredOutConnectionChatId = RaChatId.Encode(outgoingConnection.ServerIdentity.Credentials.Id, outgoingConnection.Invitation.MeetingId);
            _chats.AddChat(restoredOutConnectionChatId);
            _chatControl.SelectChat(restoredOutConnectionChatId);
          } else if (outgoingConnection.State == SioState.Offline)
          {
            // Save and hide chat
            _chats.ConditionalSaveChat(RaChatId.Encode(outgoingConnection.ServerIdentity.Credentials.Id, outgoingConnection.Invitation.MeetingId));
            CloseChatWindow();
            NotificationWindow.CloseAll();
            // Refresh recent servers list in OutConnectionControlVm (state icon update)
            _outConnectionControlVm.InitRecentRemoteServersInfo(true);
            OnPropertyChanged("InbuiltChatControl");
            if (outgoingConnection.RatingEnabled) {
              _outConnectionToRate = outgoingConnection;
              outgoingConnection.Rated = true;
            }
          }
        }
        int outgoingConnectionsCountBefore = OutgoingConnectionsCount;
        OutgoingConnectionsCount = count;
        // Power save is held only on the 0-to-n transition and released only on n-to-0, like for
        // incoming sessions.
        if (OutgoingConnectionsCount > 0 && outgoingConnectionsCountBefore == 0) {
          CommonHelpers.CommonOsObjects.SysState.PreventPowerSave();
        }
        if (OutgoingConnectionsCount == 0 && outgoingConnectionsCountBefore > 0) {
          CommonHelpers.CommonOsObjects.SysState.RestorePowerSave();
        }
        _externalRequests.InactivityControlEnabled = !ConnectionsExist;
        InitManageConnectionsMenu();
      } catch (Exception e) {
        Logger.Error(ClsName + ".RefreshOutgoingConnectionsList", e);
      }
    }

    private bool ConnectionsExist {
      get {
        return IncomingConnectionsCount > 0 || OutgoingConnectionsCount > 0;
      }
    }

    public DialogWindowVM GetActiveDialogWindowVm {
      get {
        if (_incomingConnectionWindow != null && _incomingConnectionWindow.IsLoaded) {
          return _incomingConnectionWindow.DataContext as DialogWindowVM;
        }
        return (_meetingIncomingConnectionWindow != null && _meetingIncomingConnectionWindow.IsLoaded) ? _meetingIncomingConnectionWindow.UserControl.DataContext as DialogWindowVM : this;
      }
    }


    [System.Reflection.Obfuscation(Exclude = false)]
    public void ScreenStateUpdated(ScreenState screenState) {
      // The secure desktop flag follows the server's screen state while a session is open.
      IsOnSecureDesktop = screenState == ScreenState.Secure;
    }

    private void SetDefaultScreenState() {
      IsOnSecureDesktop = AppState.Instance.OnSecureDesktop;
    }

    public bool IsOnSecureDesktop {
      get {
        return _isOnSecureDesktop;
      }
      set {
        _isOnSecureDesktop = value;
        OnPropertyChanged("IsOnSecureDesktop");
        OnPropertyChanged("IsNotOnSecureDesktop");
        OnPropertyChanged("ManageConnectionsCommandEnabled");
        EvalChangeClientControlEnabled();
      }
    }

    public bool IsNotOnSecureDesktop {
      get {
        return !_isOnSecureDesktop;
      }
    }

    private void ShutdownAppByExternalRequest(string context, bool sync = false) {
      WpfHelper.InvokeMethod(() => {
        AppState.Instance.AppShutdownExternalRequestIsActive = true;
        ShutdownApp(context);
      }, sync);
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public bool ShowOwnerWindow() {
      return ShowOwnerWindow(false);
    }

    /// <summary>
    /// The main window is shown only when no connection exists, counting outgoing ones that are
    /// still starting. At startup, StartMinimized sends it to the tray or the taskbar instead.
    /// Returns whether the window was shown.
    /// </summary>
    private bool ShowOwnerWindow(bool startupContext) {
      bool connectionsExist = ConnectionsExist || (_outgoingConnectionStarters != null && _outgoingConnectionStarters.GetOutgoingConnections(false).Count > 0);
      if (!connectionsExist) {
        if (startupContext && RaConfig.Instance.AppFeaturesConfig.StartMinimized) {
          if (!_appNotifyIcon.ProcessMinimize()) {
            OwnerWindow.WindowState = WindowState.Minimized;
          }
        } else {
          SetWindowVisibility(Visibility.Visible);
        }
        OnPropertyChanged("InbuiltChatControl");
      }
      return !connectionsExist;
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void HideOwnerWindow() {
      SetWindowVisibility(Visibility.Hidden);
    }

    private void SetWindowVisibility(Visibility value) {
      try {
        WpfHelper.InvokeMethod(() => {
          OwnerWindow.Visibility = value;
        });
      } catch (Exception e) {
        Logger.Error(ClsName + ".SetWindowVisibility", e);
      }
    }

    /// <summary>
    /// Marking shutdown first suppresses window re-shows and offline handling while the windows
    /// close. Closing then runs Terminate.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false)]
    public void ShutdownApp(string context) {
      try {
        Logger.Notice("Application shutdown: " + context);
        AppState.Instance.AppShutdownInProgress = true;
        ShutdownApp_CloseWindows();
      } catch (Exception e) {
        Logger.Error(ClsName + ".ShutdownApp", e);
      }
    }

    /// <summary>
    /// Final dialogs such as the rating prompt are closed first, so they do not outlive the owner
    /// window.
    /// </summary>
    private void ShutdownApp_CloseWindows() {
      _finalDialogsController.CloseAll();
      OwnerWindow.Close();
    }

    private void RestoreOwnerWindow() {
      _appNotifyIcon.RestoreOwner();
      if (OwnerWindow.WindowState == WindowState.Minimized) {
        OwnerWindow.WindowState = WindowState.Normal;
      }
    }

    #endregion Managing of windows

    #region Chat

    public bool ChatWindowIsShown {
      get {
        return _chatWindowIsShown;
      }
      set {
        _chatWindowIsShown = value;
        OnPropertyChanged("ChatWindowIsShown");
      }
    }

    public bool IsMeetingChatPanelExpanded {
      get {
        return _isMeetingChatPanelExpanded;
      }
      set {
        _isMeetingChatPanelExpanded = value;
      }
    }

    /// <summary>
    /// Presenter mode checks the meeting panel. Otherwise the chat dialog's state is read on the UI
    /// thread, marshalling if needed, because this is called from network callbacks.
    /// </summary>
    private bool IsChatControlVisible {
      get {
        if (IsPresenterMode) {
          return !_meetingIncomingConnectionWindow.IsCollapsed && _isMeetingChatPanelExpanded;
        }
        return System.Windows.Application.Current.Dispatcher.CheckAccess() ? ChatWindowIsVisible() : (bool) System.Windows.Application.Current.Dispatcher.Invoke(new ChatWindowIsVisibleCaller(ChatWindowIsVisible), DispatcherPriority.Normal);
      }
    }

    public delegate bool ChatWindowIsVisibleCaller();

    private bool ChatWindowIsVisible() {
      return ChatWindowIsShown && _chatDialog.WindowState != WindowState.Minimized;
    }

    public UserControl InbuiltChatControl {
      get {
        return null;
      }
    }

    private void InitChat() {
      try {
        _chats = new RaChats();
        _chats.OnOutgoingMessage += OnChatOutgoingData;
        _chats.OnOutgoingTypeNotification += OnChatOutgoingData;
        _chatControl = new ChatControl {Margin = new Thickness(5)};
        ((ChatControlVM) _chatControl.DataContext).Chats = _chats;
        ((ChatControlVM) _chatControl.DataContext).Owner = this;
      } catch (Exception e) {
        Logger.Error(ClsName + ".InitChat", e);
      }
    }

    private void TerminateChat() {
      try {
        if (_chats != null) {
          _chats.ConditionalSaveChats();
          _chats.OnOutgoingMessage -= OnChatOutgoingData;
          _chats.OnOutgoingTypeNotification -= OnChatOutgoingData;
        }
        CloseChatWindow();
      } catch (Exception e) {
        Logger.Error(ClsName + ".TerminateChat", e);
      }
    }

    public string GetChatComputerName(RaChat chat) {
      string chatComputerName = null;
      if (!chat.ServerId.Equals(RaConfig.Instance.ServerConfig.Id, StringComparison.CurrentCultureIgnoreCase)) {
        // chats list is constructed from sio server and out connection starters events, so outgoing connection entry should be present
        var outConnection = _outgoingConnectionStarters.GetOutgoingConnections().FirstOrDefault(item => item.ServerIdentity.Credentials.Id.Equals(chat.ServerId, StringComparison.CurrentCultureIgnoreCase));
        if (outConnection != null && outConnection.IsManaged) {
          chatComputerName = outConnection.Identity.ProviderInfo.AdminEMail;
        }
      }
      if (string.IsNullOrEmpty(chatComputerName)) {
        // so get local computer name for server mode
        chatComputerName = RaConfig.Instance.GetComputerName();
      }
      return chatComputerName;
    }

    /// <summary>
    /// A message whose chat id carries this server's id goes to the incoming sessions. Anything
    /// else goes to the outgoing connection with that id.
    /// </summary>
    private void OnChatOutgoingData(object sender, ChatDataEventArgs e) {
      try {
        // server side
        if (_coreServer.GetServerIdentity().Credentials.Id == e.GetServerId()) {
          if (e.ChatMessage != null) {
            _coreServer.SendChatText(e.ChatMessage.Text);
          }
          if (e.ChatTypeNotification != null) {
            _coreServer.SendChatTypeNotification(e.ChatTypeNotification.StartedButStopped);
          }
        } else {
          // outgoing connection side
          _outgoingConnectionStarters.SendChatData(e);
        }
      } catch (Exception ex) {
        Logger.Error(ClsName + ".OnChatOutgoingData", ex);
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnChatMessage(RaChatMessage chatMessage) {
      if (chatMessage == null) {
        return;
      }
      _chats.AddIncomingMessage(chatMessage);
      // notify if chat is not visible
      if (!IsChatControlVisible) {
        WpfHelper.InvokeMethod(delegate() {
          NotificationWindow.ShowSimpleNotification(NotificationWindowPriority.Normal, "chatPicture", chatMessage?.ComputerName, chatMessage?.Text, new CustomCommand(parameter => {
            if (chatMessage != null) {
              InvokeShowOrCloseChat(new ShowChatRequestEventArgs {
                ChatId = chatMessage.ChatId
              });
            }
          }), Properties.Resources.strShowChatTooltip);
        });
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnChatTypeNotification(RaChatTypeNotification typeNotification) {
      if (typeNotification == null) {
        return;
      }
      _chats.OnTypeNotification(typeNotification);
      SetVisibleConnectionIsTypingInChat(typeNotification.ClientId, typeNotification.StartedButStopped);
    }

    private void InvokeShowOrCloseChat(ShowChatRequestEventArgs e) {
      WpfHelper.InvokeMethod(() => {
        if (e.CloseChat) {
          CloseChatWindow();
        } else {
          if (IsPresenterMode) {
            ((IncomingConnectionWindowVM) _meetingIncomingConnectionWindow.DataContext).ShowChatInMeetingContext();
          } else {
            ShowChatWindow(e.ChatId);
          }
          Keyboard.Focus(_chatControl.txtMessage);
        }
      });
    }

    private void ShowChatWindow(string chatId = "") {
      try {
        _chatControl.SelectChat(chatId);
        if (_chatDialog == null || !_chatDialog.IsLoaded) {
          _chatControl.MaxWidth = Double.PositiveInfinity;
          _chatControl.Margin = new Thickness(5);
          _chatDialog = new BaseDialog {
            AllowsTransparency = true,
            WindowStyle = WindowStyle.None,
            Topmost = true,
            ShowInTaskbar = true,
            MinWidth = 200,
            MinHeight = 200,
            UserControl = _chatControl
          };
          _chatDialog.Closed += delegate(object sender, EventArgs e) {
            ChatWindowIsShown = false;
          };
          ((ChatControlVM) _chatControl.DataContext).OwnerWindow = _chatDialog;
        }
        if (!_chatDialog.IsVisible) {
          _chatDialog.Show();
        } else if (_chatDialog.WindowState == WindowState.Minimized) {
          _chatDialog.WindowState = WindowState.Normal;
        }
        ChatWindowIsShown = true;
        Keyboard.Focus(_chatControl.txtMessage);
      } catch (Exception e) {
        Logger.Error(ClsName + ".ShowChatWindow", e);
      }
    }

    /// <summary>
    /// Must run before _activeMeeting is cleared, because the meeting id is part of the chat id.
    /// </summary>
    private void DeleteChatData() {
      string chatId = RaChatId.Encode(ServerId, IsPresenterMode ? _activeMeeting.MeetingId : null);
      _chats.DeleteChat(chatId);
      if (_chatControl != null) {
        _chatControl.ClearChat(chatId);
      }
    }

    private void CloseChatWindow() {
      WpfHelper.InvokeMethod(delegate() {
        try {
          if (_chatDialog != null && _chatDialog.IsLoaded) {
            _chatDialog.UserControl = null;
            _chatDialog.Close();
          }
        } catch (Exception e) {
          Logger.Error(ClsName + ".CloseChatWindow", e);
        }
      });
    }

    #endregion Chat

    #region Invitations

    /// <summary>
    /// Presenter mode changes raise notifications only on a real change.
    /// </summary>
    public InvitationsService InvitationsService {
      get {
        return _invitationsService;
      }
    }

    public bool IsPresenterMode {
      get {
        return _isPresenterMode;
      }
      set {
        if (_isPresenterMode != value) {
          _isPresenterMode = value;
          OnPropertyChanged("IsPresenterMode");
        }
      }
    }

    /// <summary>
    /// For a meeting invitation, the share selection is shown first. A cancel closes the meeting. A
    /// confirm enters presenter mode, records the invitation, refreshes the list and opens the
    /// meeting panel owned by the main window, with the shared chat control moved into it.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnGenerateInvitationResponse(bool result, Invitation invitation, string error) {
      _invitationsService.OnGenerateInvitationResponse(result, invitation, error);
      if (invitation.Type == InvitationType.Meeting) {
        WpfHelper.InvokeMethod(delegate () {
          StartMeeting(this, delegate(bool startMeeting) {
            if (!startMeeting)
            {
              CloseMeeting(false);
              return;
            }
            IsPresenterMode = true;
            _activeMeeting = invitation;
            RefreshIncomingConnectionsList();
            HideOwnerWindow();
            try {
              var inConnectionControl = new IncomingConnectionControl {ChatControl = _chatControl};
              var inConnectionControlVm = (IncomingConnectionWindowVM) inConnectionControl.DataContext;
              inConnectionControlVm.ConnectionControlVM = this;
              var paramAutoExpanPanel = new AutoExpandPanel.ParamAutoExpanPanel {
                MiniToolBarControlPattern = new MiniToolBar(),
                MiniToolBarViewModelPattern = new MiniToolBarVM(),
                MiniToolBarViewModelSourceControl = inConnectionControlVm,
                InitFieldsViewModelMiniToolBar = (vmToolBar, vmSourceControl) => {
                  ((MiniToolBarVM) vmToolBar).ConnectionControlVM = ((IncomingConnectionWindowVM) vmSourceControl).ConnectionControlVM;
                }
              };
              _meetingIncomingConnectionWindow = new AutoExpandPanel(inConnectionControlVm, inConnectionControl, paramAutoExpanPanel) {
                AllowsTransparency = true,
                Background = new SolidColorBrush(Colors.Transparent),
                WindowStyle = WindowStyle.None,
                Owner = OwnerWindow
              };
              // init flag for AutoExpandPanel mechanism (show/hide MiniToolBar)
              inConnectionControlVm.Topmost = true;
              // chat window is owned by the meeting window
              ((ChatControlVM) _chatControl.DataContext).OwnerWindow = _meetingIncomingConnectionWindow;
              _meetingIncomingConnectionWindow.Show();
            } catch (Exception e) {
              Logger.Error(ClsName + ".ShowIncomingConnectionWindow", e);
            }
          });
        });
      }
    }

    /// <summary>
    /// When the service takes the response, it either connects as a client or, when refused
    /// locally, enables incoming connections and reverts the invitation. When it does not take it,
    /// the refusal is sent to the server id. Either way the invitation is marked used when no
    /// connection follows.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnResolveInvitationResponse(bool result, InvitationDirection direction, InvitationType type, string serverId, RaSystemInfo serverSystemInfo, DateTime? startDate, DateTime? endDate, SioErrorCode errorCode, string errorText) {
      try {
        if (result) {
          StartWithInvitation.Instance.Type = type;
          StartWithInvitation.Instance.ServerId = serverId;
          StartWithInvitation.Instance.ServerSystemInfo = serverSystemInfo;
        }
        bool connectToServer;
        string refuseMessageCallerString;
        if (_invitationsService.OnResolveInvitationResponse(result, direction, startDate, endDate, errorCode, errorText, out connectToServer, out refuseMessageCallerString)) { // used by client
          if (connectToServer) {
            ConnectToRemoteServer();
          } else {
            RaConfig.Instance.EnableIncomingConnections();
            _coreServer?.RevertInvitation(new Invitation(StartWithInvitation.Instance.Type, StartWithInvitation.Instance.InvitationId));
            StartWithInvitation.Instance.Used = true;
          }
        } else {// connect to client refused invitation
          StartWithInvitation.Instance.Used = true;
          _coreServer?.SendInvitationRefusal(StartWithInvitation.Instance.ServerId, refuseMessageCallerString);
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".OnResolveInvitationResponse", e);
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnInvitationRefusal(string computerName, string refusalMessage) {
      _invitationsService.OnInvitationRefusal(computerName, refusalMessage);
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnStartAsInvitationClient(Invitation invitation) {
      StartWithInvitation.Instance.Clear();
      StartWithInvitation.Instance.Type = invitation.Type;
      StartWithInvitation.Instance.InvitationId = invitation.Id;
      StartWithInvitation.Instance.Mode = StartWithParameter.StartMode.QuickSupport;
      _coreServer.ResolveInvitation(invitation.Id);
    }

    private void TerminateActiveMeeting() {
      try {
        if (_activeMeeting != null && _coreServer != null) {
          _coreServer.DeleteInvitation(_activeMeeting);
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".TerminateActiveMeeting", e);
      }
      _activeMeeting = null;
    }

    #endregion Invitations

    #region Options

    public bool ShowSecurityOptionsEnabled {
      get {
        return !RaConfig.Instance.ServerConfig.PreventIncomingConnection && !GalroLioConfig.ManagedSettingsMode;
      }
    }

    public bool OutgoingConnectionsCommandEnabled {
      get {
        return !GalroLioConfig.IsManaged || RaConfig.Instance.ManagedSystemConfig.AllowOutgoingConnections;
      }
    }

    /// <summary>
    /// A specific category and a different default cannot be combined. Quick support, or an owner
    /// other than the main window, shows options as a separate dialog; otherwise they show as a
    /// modal control.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false)]
    public void ShowOptions(Type optionsCategoryControlType = null, Type defaultCategoryControlType = null, Window ownerWindow = null, bool overrideManagedLimitations = false) {
      try {
        if (GalroLioConfig.IsQuickSupport && optionsCategoryControlType == null) {
          optionsCategoryControlType = defaultCategoryControlType;  // Show all options here
        }
        if (optionsCategoryControlType != null && defaultCategoryControlType != null && optionsCategoryControlType != defaultCategoryControlType) {
          Logger.Error("ConnectionControlVM.ShowOptionsPage: optionsCategoryControlType differs from defaultCategoryControlType");
          return;
        }
        if (ownerWindow == null) {
          ownerWindow = OwnerWindow;
        }
        if (GalroLioConfig.IsQuickSupport || !ReferenceEquals(ownerWindow, OwnerWindow)) {
          ShowOptionsAsDialog(optionsCategoryControlType, defaultCategoryControlType, ownerWindow, overrideManagedLimitations);
        } else {
          ShowOptionsAsModalControl(optionsCategoryControlType, defaultCategoryControlType, overrideManagedLimitations);
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".ShowOptions", e);
      }
    }

    private void ShowOptionsAsModalControl(Type optionsCategoryControlType, Type defaultCategoryControlType, bool overrideManagedLimitations) {
      CheckConfigPasswordAndProceed(OwnerWindow, delegate () {
        try {
          if (defaultCategoryControlType != null && defaultCategoryControlType == (typeof(OptionsControl))) {
            defaultCategoryControlType = null;
          }
          var optionsControl = ResolveOptionsControl(optionsCategoryControlType, out var allOptions);
          var configChangesControl = new RaConfigChangesControl();
          if (allOptions) {
            var vm = (OptionsDialogVM) optionsControl.DataContext;
            vm.SetParameters(new OptionsDialogParameters {
              ConnectionControlVM = this,
              DefaultSelectedOptions = defaultCategoryControlType,
              MigrationEnabled = !GalroLioConfig.IsManaged,
              OverrideManagedLimitations = overrideManagedLimitations
            });
            vm.Closed += (sender, args) => {
              OnOptionsSave(configChangesControl, true);
            };
          } else {
            var commonDialogViewModel = (DialogWindowVM) optionsControl.DataContext;
            commonDialogViewModel.Closed += (sender, args) => {
              if (commonDialogViewModel.DialogResult.HasValue) {
                if (commonDialogViewModel.DialogResult.Value) {
                  RaConfig.Instance.Save();
                  OnOptionsSave(configChangesControl, true);
                }
              }
            };
          }
          ModalControls.Show(new ModalControlItem {UserControl = optionsControl});
        } catch (Exception e) {
          Logger.Error(ClsName + ".ShowOptionsAsModalControl", e);
        }
      });
    }

    private void ShowOptionsAsDialog(Type optionsCategoryControlType, Type defaultCategoryControlType, Window ownerWindow, bool overrideManagedLimitations) {
      CheckConfigPasswordAndProceed(ownerWindow, delegate () {
        try {
          bool ownerWindowIsTopmost = ownerWindow.Topmost;
          if (ownerWindowIsTopmost) {
            ownerWindow.Topmost = false;
          }

          var optionsControl = ResolveOptionsControl(optionsCategoryControlType, out var allOptions);
          var configChangesControl = new RaConfigChangesControl();

          if (allOptions) {
            var optionsDialogViewModel = (OptionsDialogVM) optionsControl.DataContext;
            optionsDialogViewModel.SetParameters(new OptionsDialogParameters {
              ConnectionControlVM = this,
              ShowAsSeparateDialog = true,
              DefaultSelectedOptions = defaultCategoryControlType,
              OverrideManagedLimitations = overrideManagedLimitations
            });
            optionsDialogViewModel.Closed += (sender, args) => {
              if (optionsDialogViewModel.DialogResult.HasValue) {
                if (optionsDialogViewModel.DialogResult.Value) {
                  OnOptionsSave(configChangesControl, true, ownerWindow);
                }
              }
              if (ownerWindowIsTopmost) {
                ownerWindow.Topmost = true;
              }
            };
          } else {
            var commonDialogViewModel = (DialogWindowVM) optionsControl.DataContext;
            commonDialogViewModel.Closed += (sender, args) => {
              if (commonDialogViewModel.DialogResult.HasValue) {
                if (commonDialogViewModel.DialogResult.Value) {
                  RaConfig.Instance.Save();
                  OnOptionsSave(configChangesControl, true, ownerWindow);
                }
              }
              if (ownerWindowIsTopmost) {
                ownerWindow.Topmost = true;
              }
            };
          }
          new BaseDialog {UserControl = optionsControl, Owner = ownerWindow}.ShowDialog();
        } catch (Exception e) {
          Logger.Error(ClsName + ".ShowOptionsAsDialog", e);
        }
      });
    }

    private UserControl ResolveOptionsControl(Type optionsCategoryControlType, out bool allOptions) {
      allOptions = false;
      var controlType = optionsCategoryControlType;
      if (controlType == null) {
        controlType = typeof(OptionsControl);
        allOptions = true;
      }
      return Activator.CreateInstance(controlType) as UserControl;
    }

    /// <summary>
    /// With no config password, the action runs at once. Otherwise it runs only after a correct
    /// password, delayed by 50 ms so the clicks that close the password box do not reach the
    /// options.
    /// </summary>
    private void CheckConfigPasswordAndProceed(Window ownerWindow, Action action) {
      if (!RaConfig.Instance.ConfigPasswordIsSet) {
        WpfHelper.InvokeMethod(action);
        return;
      }
      try {
        var control = new EnterPasswordControl();
        var vm = (EnterPasswordVM) control.DataContext;
        vm.Preface = Properties.Resources.strEnterConfigPassword;
        vm.CheckPassword = RaConfig.Instance.VerifyConfigPassword;
        vm.PasswordMaxLength = 30;
        vm.Closed += (sender, e) => {
          if (vm.DialogResult.HasValue) {
            if (vm.DialogResult.Value) {
              // Delay user reaction to prevent double mouse clicks on password dialog get into options
              TimerCallback tcb = state => {
                WpfHelper.InvokeMethod(action);
              };
              new Timer(tcb, null, 50, Timeout.Infinite);
            }
          }
        };
        var modal = ownerWindow.DataContext as IModalControls;
        if (modal != null) {
          modal.ModalControls.Show(new ModalControlItem {UserControl = control});
        } else {
          new BaseDialog {Owner = ownerWindow, UserControl = control}.ShowDialog();
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".CheckConfigPassword", e);
      }
    }

    private void OnOptionsSave(RaConfigChangesControl configChangesControl, bool fromGui, Window ownerWindow = null) {
      OnOptionsSave(configChangesControl.GetChanges(), fromGui, ownerWindow);
    }

    /// <summary>
    /// Changes that are safe while connected apply at once. The rest apply now only when there are
    /// no connections; otherwise they are merged into _delayedConfigChanges and applied after the
    /// last incoming session ends.
    /// </summary>
    private void OnOptionsSave(RaConfigChanges configChanges, bool fromGui, Window ownerWindow = null) {
      try {
        ApplyConfigChangesOnTheFly();
        if (_incomingConnectionsCount == 0 && _outgoingConnectionsCount == 0) {
          ApplyConfigChanges(configChanges);
        } else if (configChanges.Exist()) {
          if (_delayedConfigChanges == null) {
            _delayedConfigChanges = configChanges;
          } else {
            _delayedConfigChanges.Combine(configChanges);
          }
          if (fromGui) {
            ShowMessageBox(new MessageBoxParameters {
              MessageText = Properties.Resources.strConfigWillBeAppliedLater,
              OwnerWindow = ownerWindow
            });
          }
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".OnOptionsSave", e);
      }
    }

    private void ApplyConfigChangesOnTheFly() {
      _coreServer?.ApplyConfigChangesOnTheFly();
      _externalRequests.InitInactivityControl();
    }

    /// <summary>
    /// A server reconnect already covers a password reset, so the reset runs only when no reconnect
    /// is needed. A managed app whose GUI was just disabled exits, but only when no incoming
    /// session is active.
    /// </summary>
    private void ApplyConfigChanges(RaConfigChanges configChanges) {
      if (configChanges == null) {
        return;
      }
      try {
        if (configChanges.ServerReconnectionRequired) {
          ReconnectServer("config changed");
        } else if (configChanges.PasswordResetRequired) {
          ResetServerPassword();
        }
        if (configChanges.AudioDspResetRequired) {
          RaDsp.Instance.Init();
        }
        OnPropertyChanged("ShowSecurityOptionsEnabled");
        OnLoginAttemptsUpdate(this, EventArgs.Empty);
        if (GalroLioConfig.IsManaged && configChanges.ManagedOutgoingConnectionsEnabledChanged) {
          OnPropertyChanged("OutgoingConnectionsCommandEnabled");
          InitManageConnectionsMenu();
        }
        if (GalroLioConfig.IsManaged && configChanges.ManagedGuiEnabledChanged && _incomingConnectionsCount == 0 && !RaConfig.Instance.ManagedSystemConfig.AllowGui) {
          ShutdownAppByExternalRequest("GUI disabled");
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".ApplyConfigChanges", e);
      }
    }

    private void ApplyDelayedConfigChanges() {
      if (_delayedConfigChanges == null) {
        return;
      }
      ApplyConfigChanges(_delayedConfigChanges);
      _delayedConfigChanges = null;
    }

    /// <summary>
    /// Must be paired with UnsubscribeFromLoginAttemptsUpdate. The config-changed handler
    /// subscribes again on every change.
    /// </summary>
    private void SubscribeToLoginAttemptsUpdate() {
      RaConfig.Instance.ServerConfig.Password.LoginAttempts.StartUnlockTracking();
      RaConfig.Instance.ServerConfig.Password.LoginAttempts.OnUpdateEventHandler += OnLoginAttemptsUpdate;
    }

    private void UnsubscribeFromLoginAttemptsUpdate() {
      RaConfig.Instance.ServerConfig.Password.LoginAttempts.OnUpdateEventHandler -= OnLoginAttemptsUpdate;
      RaConfig.Instance.ServerConfig.Password.LoginAttempts.StopUnlockTracking();
    }

    private void OnLoginAttemptsUpdate(object sender, EventArgs e) {
      OnPropertyChanged("LoginAttemptsBlockedCommandEnabled");
      OnPropertyChanged("LoginAttemptsBlockedText");
    }

    public bool LoginAttemptsBlockedCommandEnabled {
      get {
        return !RaConfig.Instance.ServerConfig.PreventIncomingConnection &&
          RaConfig.Instance.ServerConfig.Password.LoginAttempts.AreBanned();
      }
    }

    public string LoginAttemptsBlockedText {
      get {
        return string.Format(Properties.Resources.strIncomingConnectionsBlockedUntilDate, RaConfig.Instance.ServerConfig.Password.LoginAttempts.GetUnlockTimeFormatted());
      }
    }

    /// <summary>
    /// On confirm, resets the PIN and/or the id as chosen, then clears the ban counters and saves.
    /// </summary>
    private void ShowLoginAttemptsBlockedOptions(object emptyObject) {
      try {
        var control = new LoginAttemptsInfoControl();
        var vm = (LoginAttemptsInfoControlVM) control.DataContext;
        vm.Closed += (sender, args) => {
          if (vm.DialogResult.HasValue) {
            if (vm.DialogResult.Value) {
              Logger.Notice($"UnblockLoginAttempts: resetPin={vm.ResetPin}, resetId={vm.ResetId}");
              if (vm.ResetPin) {
                ResetServerPassword();
              }
              if (vm.ResetId) {
                _coreServer.ChangeId();
              }
              RaConfig.Instance.ServerConfig.Password.LoginAttempts.Reset();
              RaConfig.Instance.Save();
            }
          }
        };
        ModalControls.Show(new ModalControlItem {UserControl = control});
      } catch (Exception e) {
        Logger.Error(ClsName + ".ShowLoginAttemptsBlockedOptions", e);
      }
    }

    #endregion Options

    #region Debug

    private void Debug() {
    }

#if TESTING_TRANSFER_PROGRESS // out of the build: TestImage, the test control it shows, is not in the tree
    private void TestingTransferProgressPercent() {
      try {
        var testImage = new TestImage();
        var window = new Window();
        window.Content = testImage;
        window.Show();
      } catch (Exception e) {
        Console.WriteLine(e.Message);
      }
    }
#endif

    #endregion Debug

    #region Invitation link

    /// <summary>
    /// The meeting flag only picks which entry control is shown. Both use the shared invitation
    /// parameters.
    /// </summary>
    private void ConnectWithInvitationLink(bool isMeeting = false) {
      ConnectWithExternalLink(StartWithInvitation.Instance, isMeeting? EnterInvitationVM.EnterInvitationVMMode.Meeting: EnterInvitationVM.EnterInvitationVMMode.Invitation);
    }

    private void ConnectWithExternalLink(StartWithParameter startWithParameter, EnterInvitationVM.EnterInvitationVMMode mode) {
      try {
        UserControl enterInvitationControl;
        switch (mode) {
          case EnterInvitationVM.EnterInvitationVMMode.Invitation:
            enterInvitationControl = new ConnectWithInvitationControl();
            break;
          case EnterInvitationVM.EnterInvitationVMMode.Meeting:
            enterInvitationControl = new JoinMeetingControl();
            break;
          default:
            throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }
        var enterInvitationVm = (EnterInvitationVM)enterInvitationControl.DataContext;
        enterInvitationVm.SetParameters(startWithParameter, mode);
        enterInvitationVm.Closed += delegate (object sender, EventArgs args) {
          // An edited link, a non-invitation parameter, or a link that is really a server id goes
          // through a normal connect. An unchanged invitation is resolved again by the server.
          if (((EnterInvitationVM)enterInvitationControl.DataContext).DialogResult == true) {// when click connect button
            // We should enable out connections in any case
            RaConfig.Instance.EnableOutgoingConnections();
            if (startWithParameter.GetType().Name != StartWithInvitation.Instance.GetType().Name  // if user changed link to non yet processed connection string/ or edited one
              || enterInvitationVm.InvitationLinkPointsToRemoteServerId) {
              if (enterInvitationVm.InvitationLinkPointsToRemoteServerId) {
                _outConnectionControlVm.RemoteServerId = enterInvitationVm.InvitationLink;
                SetConnectionMode(ConnectionMode.ControlRemoteComputer);
              }
              ConnectToRemoteServer();
            } else {
              // user do nothing but click connect. so any parameters was not changed. send invitation to resolve
              var invitationParameters = (StartWithInvitation)startWithParameter;
              _coreServer.ResolveInvitation(invitationParameters.InvitationId);
            }
          }
        };
        ModalControls.Show(new ModalControlItem {UserControl = enterInvitationControl});
      } catch (Exception e) {
        Logger.Error(ClsName + ".ConnectWithExternalLink", e);
      }
    }

    #endregion Invitation link


    #region File transfer

    /// <summary>
    /// One UI handler per client id. Later calls for the same client keep the first handler and
    /// ignore the new control.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = false)]
    public void EnsureFileTransferEventsHandler(string clientId, GalroLio.FileTransfer.IFileTransferControlBase fileTransferControl) {
      if (!_fileTransfersUi.ContainsKey(clientId)) {
        var fileTransfer = new FileTransferUiServer(clientId, this);
        fileTransfer.SetFileTransferControl(fileTransferControl);
        _fileTransfersUi.Add(clientId, fileTransfer);
      }
    }

    public DialogWindowVM GetOwnerWindowVm() {
      return this;
    }

    /// <summary>
    /// The window is never shown full screen.
    /// </summary>
    public bool IsFullScreenWindow => false; // window in not shown in fullScreen mode yet

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnFileTransferDropData(string clientId, System.Drawing.Point mousePoint, string filesInfo) {
      try {
        // A drop is handled only over a window that has a folder. Files are requested from the
        // client into that folder.
        IntPtr windowFromPoint = WinApiWindows.WindowFromPoint(WinApiCommon.PointApiFromPoint(mousePoint));
        if (windowFromPoint == IntPtr.Zero) {
          return;
        }
        ClipboardFilesBase.SetDesktopPastePoint(mousePoint);
        var dstDirectory = WinApiExplorer.GetWindowDirectory(windowFromPoint);
        if (String.IsNullOrEmpty(dstDirectory)) {
          return;
        }
        var sendRequest = FileSystemItemsRequest.FromFilesList(ClipboardFiles.Instance.DeserializeFiles(filesInfo), dstDirectory);
        sendRequest.Type = FileSystemItemsRequest.RequestType.SendRequest;
        _coreServer.SendFileTransferSendRequest(clientId, sendRequest.ToString());
      } catch (Exception e) {
        Logger.Error(ClsName + ".OnFileTransferDropData", e);
      }
    }

    private void TerminateFileTransferUi() {
      foreach (var fileTransferUiServer in _fileTransfersUi.Values) {
        fileTransferUiServer.OnCloseConnection();
      }
      _fileTransfersUi.Clear();
    }
    #endregion

    #region Clipboard

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnRemoteClipboardData(RaClipboardData data) {
      ClipboardDataHelper.OnRemoteClipboardData(data);
    }

    #endregion Clipboard

    #region Audio

    [System.Reflection.Obfuscation(Exclude = false)]
    public IAudioEventsHandler GetAudioEventsHandler() {
      return RaAudio.Instance;
    }

    #endregion Audio

    #region Clipboard files

    /// <summary>
    /// isServerSource picks the direction: files from a remote server go over the outgoing
    /// connection, and files from a client go over the incoming server.
    /// </summary>
    private void OnPasteRemoteFilesRequest(bool isServerSource, string sourceId, string sourceFiles, string dstDirectory) {
      var request = FileSystemItemsRequest.FromFilesList(ClipboardFiles.Instance.DeserializeFiles(sourceFiles), dstDirectory);
      if (request == null) {
        return;
      }
      request.Type = FileSystemItemsRequest.RequestType.SendRequest;
      if (isServerSource) {
        _outgoingConnectionStarters.SendFileTransferSendRequest(sourceId, request);
      } else {
        _coreServer.SendFileTransferSendRequest(sourceId, request.ToString());
      }
    }

    #endregion Clipboard files


    #region Select monitor

    public SelectMonitorVM SelectMonitor {
      get {
        if (_selectMonitorHelper == null) {
          _selectMonitorHelper = new SelectMonitorVM {
            ToggleMonitorCommand = new CustomCommand(ToggleMeetingMonitor)
          };
        }
        return _selectMonitorHelper;
      }
    }

    /// <summary>
    /// itemIndex is a list position. Invalid positions and the selection already in effect are
    /// ignored before the config is changed and sent.
    /// </summary>
    private void ToggleMeetingMonitor(object itemIndex) {
      try {
        int monitorItemIndex = (int) itemIndex;
        if (!_meetingScreenConfig.ValidateMonitorItemIndex(monitorItemIndex, out int idx, out MultiMonitorMode mode)) {
          return;
        }
        if (_meetingScreenConfig.ActiveMonitorsConfigMatch(idx, mode)) {
          return;
        }
        _meetingScreenConfig.UpdateActiveMonitorIndexes(idx);
        _meetingScreenConfig.MultiMonitorMode = mode;
        SelectMonitor.SetMonitorsOnServerForMeeting(_meetingScreenConfig);
      } catch (Exception e) {
        Logger.Error(ClsName + ".ToggleMonitor", e);
      }
    }

    public SelectApplicationControlVM SelectMeetingApplicationControlVM {
      get {
        return _selectMeetingApplicationControlVm;
      }
      set {
        _selectMeetingApplicationControlVm = value;
        OnPropertyChanged("SelectMeetingApplicationControlVM");
      }
    }

    /// <summary>
    /// Starts each meeting with a fresh screen config on the primary monitor and no window. A
    /// confirm stores either the chosen monitor or the window and applies it; a cancel cancels the
    /// meeting in the invitations service.
    /// </summary>
    private void StartMeeting(object owner, Action<bool> callStartMeeting) {
      try {
        var control = new SelectApplicationControl();
        var selectAppConnVm = (SelectApplicationControlVM) control.DataContext;
        selectAppConnVm.Setup(new IncomingConnection(), false, this, false);
        _meetingScreenConfig = new ScreenConfig();
        _meetingScreenConfig.InitMonitorsBaseInfo();
        _meetingScreenConfig.UpdateActiveMonitorIndexes(_meetingScreenConfig.PrimaryMonitorIndex);
        _meetingSelectedWindow = null;
        SelectMonitor.SetMonitorsOnServerForMeeting(_meetingScreenConfig);
        SetMeetingMonitorImagesBeforeSelection();
        selectAppConnVm.Monitors = SelectMonitor.Monitors;
        var meetingControl = new StartMeetingControl();
        var viewModel = (StartMeetingControlVM) meetingControl.DataContext;
        viewModel.SelectApplicationControl = control;
        viewModel.Init();
        viewModel.Closed += (sender, args) => {
          if (viewModel.DialogResult == true) {
            if (selectAppConnVm.ShareEntireScreen) {
              ToggleMeetingMonitor(selectAppConnVm.SelectedMonitor.Index);
            } else {
              _meetingSelectedWindow = selectAppConnVm.SelectedWindow.WindowInfo;
            }
            SelectMeetingApplicationControlVM = selectAppConnVm;
            ApplyMeetingScreenConfig();
            callStartMeeting(true);
          } else {
            InvitationsService.OrganizeMeetingVM.CancelMeetingCommand.Execute(null);
          }
        };
        var modal = owner as IModalControls;
        if (modal != null) {
          modal.ModalControls.Show(new ModalControlItem {UserControl = meetingControl});
        } else {
          new BaseDialog {Owner = (Window)owner, UserControl = meetingControl}.ShowDialog();
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".StartMeeting", e);
      }
    }

    /// <summary>
    /// Keeps the auto-hide panel open while choosing and restores the previous choice. Choosing a
    /// monitor clears the window, and choosing a window leaves the monitor config for
    /// ApplyMeetingScreenConfig to change. Always returns false.
    /// </summary>
    private bool SelectMeetingApplication(object owner) {
      try {
        var autoPanel = owner as AutoExpandPanel;
        var control = new SelectApplicationControl();
        var viewModel = (SelectApplicationControlVM) control.DataContext;
        viewModel.Setup(new IncomingConnection(), false, this, false, _coreServer.SelectedWindow);
        SetMeetingMonitorImagesBeforeSelection();
        viewModel.Monitors = SelectMonitor.Monitors;
        if (SelectMeetingApplicationControlVM != null) {
          viewModel.ShareEntireScreen = SelectMeetingApplicationControlVM.ShareEntireScreen;
          viewModel.SelectedMonitor = SelectMeetingApplicationControlVM.SelectedMonitor;
          if (!viewModel.ShareEntireScreen) {
            viewModel.SelectedWindow = SelectMeetingApplicationControlVM.SelectedWindow;
            viewModel.SortToSelectedWindow();
          }
        }

        viewModel.Closed += (sender, args) => {
          if (viewModel.DialogResult == true) {
            SelectMeetingApplicationControlVM = viewModel;
            if (viewModel.ShareEntireScreen) {
              _meetingSelectedWindow = null;
              ToggleMeetingMonitor(viewModel.SelectedMonitor.Index);
            } else {
              _meetingSelectedWindow = viewModel.SelectedWindow.WindowInfo;
            }
            ApplyMeetingScreenConfig();
          }
          if (autoPanel != null) {
            autoPanel.KeepWindowOpen = false;
          }
        };
        if (autoPanel != null) {
          autoPanel.KeepWindowOpen = true;
        }
        var modal = owner as IModalControls;
        if (modal != null) {
          modal.ModalControls.Show(new ModalControlItem {UserControl = control});
        } else {
          new BaseDialog {Owner = (Window)owner, UserControl = control}.ShowDialog();
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".SelectMeetingApplication", e);
      }
      return false;
    }

    /// <summary>
    /// Entries with an index of 0 or more get a snapshot of that monitor. A negative index is the
    /// combined entry and is made by joining the snapshots already taken, so it must come after the
    /// single monitors.
    /// </summary>
    private void SetMeetingMonitorImagesBeforeSelection() {
      try {
        var generatedImages = new List<System.Drawing.Image>();
        foreach (var monitorInfo in SelectMonitor.Monitors) {
          if (monitorInfo.Index >= 0) {
            var snapshot = new WinScreenSnapshot(monitorInfo.Index, BitmapQualityMode.HighQuality, BitmapSizeMode.Size100, null, null);
            snapshot.Create(null);
            System.Drawing.Image img = snapshot.GetActualImage();
            snapshot.Terminate();
            monitorInfo.SetBitmapImage(img);
            generatedImages.Add(img);
          } else {
            monitorInfo.SetBitmapImage(ImagesHelper.Join(generatedImages, new System.Drawing.Size(generatedImages[0].Width, generatedImages[0].Height)));
          }
        }
      } catch (Exception e) {
        Logger.Error(ClsName + ".SetMonitorImagesBeforeSelection", e);
      }
    }

    /// <summary>
    /// Sharing a single window on a multi-monitor system switches to single mode with index -1, so
    /// no whole monitor is streamed next to the window.
    /// </summary>
    private void ApplyMeetingScreenConfig() {
      _coreServer.SelectedWindow = _meetingSelectedWindow;
      if (_meetingSelectedWindow != null && _meetingScreenConfig.MonitorsCount > 1) {
        _meetingScreenConfig.UpdateActiveMonitorIndexes(-1);
        _meetingScreenConfig.MultiMonitorMode = MultiMonitorMode.AllMonitorsOnSingleWindow;
      }
      _coreServer.SetScreenConfig(_meetingScreenConfig, false, true);
    }

    #endregion Select monitor

    #region ChangeClientControlMode

    public bool ChangeClientControlModeEnabled {
      get {
        return _changeClientControlModeEnabled;
      }
      set {
        _changeClientControlModeEnabled = value;
        OnPropertyChanged("ChangeClientControlModeEnabled");
      }
    }

    /// <summary>
    /// Changing the control mode is allowed only for exactly one attended session and not on the
    /// secure desktop.
    /// </summary>
    public void EvalChangeClientControlEnabled() {
      ChangeClientControlModeEnabled = IsNotOnSecureDesktop && IncomingConnectionsCount == 1 && !IncomingConnections.Any((conn) => conn.IsUnattended);
    }

    #endregion ChangeClientControlMode

    #region Session record

    public SessionRecordVM SessionRecordVM {
      get {
        if (_sessionRecordVm == null) {
          _sessionRecordVm = new SessionRecordServerVM(this);
        }
        return _sessionRecordVm;
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnClientVideoRecorderState(IncomingConnection incomingConnection, bool inProgress) {
      WpfHelper.InvokeMethod(delegate() {
        var conn = _incomingConnections.FirstOrDefault(item => item.ClientId == incomingConnection.ClientId);
        if (conn != null) {
          conn.IsSessionRecordingON = inProgress;
        }
        NotificationWindow.ShowRecordNotification(incomingConnection.DisplayComputerName(), inProgress);
      });
    }

    /// <summary>
    /// Recording needs at least one incoming session.
    /// </summary>
    public bool SessionRecordingStartEnabled(out string message) {
      bool result = true;
      message = null;
      if (IncomingConnectionsCount == 0) {
        result = false;
        message = Properties.Resources.strSessionRecordingWOParticipants;
      }
      return result;
    }

    public bool SessionRecordingInProgress {
      get {
        if (CoreServer == null) {
          return false;
        }
        return CoreServer.SessionRecordingInProgress();
      }
    }

    public void ToggleSessionRecording() {
      if (CoreServer == null) {
        return;
      }
      CoreServer.ToggleSessionRecording();
    }

    #endregion Session record

    #region VideoPlayer
    /// <summary>
    /// Implements videoPlayer starter and related logic
    /// </summary>
    /// <param name="optionalVideoFileName">Optionally recorded video file name to start playback</param>
    /// <param name="appStartContext">application cli start</param>
    private void RunVideoPlayer(object optionalVideoFileName, bool appStartContext) {
      try {
        if (IsMenuOpen) {
          ToggleMenuOpen();
        }
        string videoFileName = null;
        if (optionalVideoFileName != null) {
          videoFileName = optionalVideoFileName.ToString();
        }
        VideoPlayerWindow videoPlayerWindow = new VideoPlayerWindow(videoFileName);
        if (appStartContext) {
          if (OwnerWindow.Visibility == Visibility.Visible) {
            HideOwnerWindow();
          }
          // ReShow owner window when video player window closes
          videoPlayerWindow.Closed += (s, e) => {
            if (!OwnerWindowMustBeAlwaysHidden()) {
              ShowOwnerWindow(true);
            }
          };
        }
        videoPlayerWindow.Show();
      } catch (Exception e) {
        Logger.Error(ClsName + ".RunVideoPlayer", e);
      }
    }
    #endregion

    #region External notification

    public ExternalNotificationsVM ExternalNotificationsVM {
      get {
        if (_externalNotificationsVm == null) {
          _externalNotificationsVm = new ExternalNotificationsVM();
        }
        return _externalNotificationsVm;
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnExternalNotification(ExternalNotification notification) {
      if (!AppState.Instance.OnSecureDesktop) {
        this.ExternalNotificationsVM.OnNotification(notification);
      }
    }

    #endregion External notification

    #region ManageConnectionsMenu

    public bool ThisComputerCredentialsEnabled {
      get {
        return IsNotOnSecureDesktop && GalroLioConfig.IsNotQuickSupport;
      }
    }

    public bool ManageConnectionsCommandEnabled {
      get {
        return IsNotOnSecureDesktop && GalroLioConfig.IsNotQuickSupport && (!_manageConnectionsMenuInitialized || ManageConnectionsMenuVM.MenuItemsSource.Count > 0);
      }
    }

    public ManageConnectionsMenuVM ManageConnectionsMenuVM {
      get {
        if (_manageConnectionsMenuVm == null) {
          _manageConnectionsMenuVm = new ManageConnectionsMenuVM {
            StartNewConnection = () => {
              OnStartNewOutConnectionRequest(_incomingConnectionWindow);
            },
            SwitchRoles = SendSwitchRolesGeneralRequest,
            ActivateConnectionWindow = clientId => {
              _outgoingConnectionStarters.ActivateConnectionWindow(clientId);
            }
          };
        }
        return _manageConnectionsMenuVm;
      }
    }

    public void InitManageConnectionsMenu() {
      WpfHelper.InvokeMethod(() => {
        ManageConnectionsMenuVM.Init(_outgoingConnectionStarters.GetOutgoingConnections(false), null, OutgoingConnectionsCommandEnabled, SwitchRolesEnabled);
        _manageConnectionsMenuInitialized = true; // To reduce init calls from empty in-conn windows. Connection immediate closing in conn window close remain issue.
        OnPropertyChanged("ManageConnectionsCommandEnabled");
      });
    }

    /// <summary>
    /// Role switching needs outgoing connections to be allowed and exactly one unmanaged client
    /// whose version supports it.
    /// </summary>
    private bool SwitchRolesEnabled {
      get {
        if (!OutgoingConnectionsCommandEnabled) {
          return false;
        }
        IncomingConnectionInfoVM incomingConnectionInfoVm = null;
        if (_incomingConnectionsCount == 1) {
          incomingConnectionInfoVm = _incomingConnections.First();
        }
        return incomingConnectionInfoVm != null &&
          !incomingConnectionInfoVm.Core.IsManaged &&
          incomingConnectionInfoVm.Core.ClientIdentity.VersionInfo.SupportsSwitchRolesGeneral(incomingConnectionInfoVm.Core.ClientIdentity.SystemInfo.SystemId);
      }
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OnAppUpdateRequest() {
      WpfHelper.InvokeMethod(() => {
        object ownerWindow = this;
        if (_incomingConnectionWindow != null) {
          ownerWindow = _incomingConnectionWindow;
        }
        MainMenuVM.Instance.CheckForUpdate(ownerWindow, AutoCompleteParams.RunAtOnce);
      });
    }

    [System.Reflection.Obfuscation(Exclude = false)]
    public void OpenManagedBackup(string adminId) {
      try {
        string errorFullText;
        if (Applications.RunManagedBackup(adminId, out errorFullText)) return;
        errorFullText = "Open backup application failed: " + errorFullText;
        Logger.Error(errorFullText);
        WpfHelper.InvokeMethod(() => {
          ShowMessageBox(new MessageBoxParameters {
            MessageText = errorFullText,
            MessageBoxButton = MessageBoxButton.OK,
            MessageBoxImage = MessageBoxImage.Hand,
            OwnerWindow = OwnerWindow});
        });
      } catch (Exception e) {
        Logger.Error(ClsName + ".OpenManagedBackup", e);
      }
    }

    #endregion  // ManageConnectionsMenu

    #region Estimation

    /// <summary>
    /// Offered once per queued connection, and not in pro mode or when rating is off. "Do not show"
    /// is stored as DateTime.MinValue.
    /// </summary>
    private void RateOutgoingConnection() {
      if (_outConnectionToRate == null) {
        return;
      }
      if (RaLicense.Instance.IsProMode) {
        return;
      }
      if (!RaConfig.Instance.ClientConfig.ConnRatingEnabled()) {
        return;
      }
      string clientId = _outConnectionToRate.ClientId;
      _outConnectionToRate = null;
      WpfHelper.InvokeMethod(() => {
        try {
          var control = new EnterRatingPointsControl();
          var ratingVm = (EnterRatingPointsControlVM) control.DataContext;
          ratingVm.Preface = Properties.Resources.strEstimateConnectionQuality;
          ratingVm.Closed += (sender, args) => {
            if (ratingVm.Points > 0) {
              _coreServer.SendConnectionRating(clientId, ratingVm.Points);
            }
            RaConfig.Instance.ClientConfig.ConnRatingLastAccess = ratingVm.DoNotShowInFuture ? DateTime.MinValue : DateTime.Now;
            RaConfig.Instance.Save();
          };
          _finalDialogsController.Show(OwnerWindow, this, RateConnectionDlgId, control);
        } catch (Exception e) {
          Logger.Error(ClsName + ".RateOutgoingConnection", e);
        }
      });
    }

    #endregion Estimation

    #region MsAuthorize

    /// <summary>
    /// Computed lazily. Setting it to null, as the external check request does, forces the next
    /// read to query the service again.
    /// </summary>
    public bool? MsAuthorizeCommandEnabled {
      get {
        if (_msAuthorizeCommandEnabled == null) {
          _msAuthorizeCommandEnabled = GalroLioConfig.IsManaged && RaConfig.Instance.ManagedSystemConfig.IsActive && !RaServiceClient.Instance.MsIsAuthorized();
        }
        return _msAuthorizeCommandEnabled.Value;
      }
      set {
        _msAuthorizeCommandEnabled = value;
        OnPropertyChanged(nameof(MsAuthorizeCommandEnabled));
      }
    }

    private void MsAuthorize() {
      try {
        ModalControls.Show(new ModalControlItem {UserControl = new MsAuthorizeControl()});
      } catch (Exception e) {
        Logger.Error(ClsName + ".MsAuthorize", e);
      }
    }

    #endregion MsAuthorize

    #region Go auto start

    /// <summary>
    /// Switching to auto start drops the reconnection control and enables incoming connections. A
    /// managed app also gets a new password.
    /// </summary>
    private void GoAutoStart() {
      if (AppState.Instance.AutoStart) {
        return; // Skip. Already in auto start mode
      }
      AppState.Instance.AutoStart = true;
      TerminateReconnectionControl();
      RaConfig.Instance.EnableIncomingConnections();
      if (ServerState == SioState.Offline) {
        RefreshServerInfo();
      }
      if (GalroLioConfig.IsManaged) {
        ResetServerPassword();
      }
    }

    #endregion

    #region CheckServiceState
    /// <summary>
    /// With active incoming sessions, the reconnect is postponed;
    /// ProcessIncomingConnectionsListChange runs it after the last session ends. It reconnects only
    /// when the service is now running and this app still uses an in-process server.
    /// </summary>
    private void OnServiceStarted() {
      if (IncomingConnectionsCount == 0) {
        AppState.Instance.ServiceStartProcessingRequested = false;
        if (_coreServer == null) {
          return;
        }
        if (!RaServiceClient.ServiceIsRunning()) {
          return;
        }
        if (_coreServer.IsExternal) {
          return; // User reconnected internal server instance, so no need to reconnect to already running server service
        }
        Logger.Notice("ConnectionControlVM.OnServiceStarted: go reconnect server");
        ReconnectServer("service started");
      } else {
        Logger.Notice("ConnectionControlVM.OnServiceStarted: delay server reconnection");
        AppState.Instance.ServiceStartProcessingRequested = true;
      }
    }

    #endregion
  }

  #endregion ConnectionControlVM
}
