/*
 * Captures local mouse and keyboard input for a remote desktop window, translates it into remote
 * screen coordinates and forwards it through abstract hooks that subclasses implement. OnLoaded
 * attaches the three input sources to the window handle and OnClosing detaches them, so the two
 * calls are meant to be paired. The mouse handlers share _monitorIndexWithMouse, which image enter
 * and leave events set and the low-level hook resets. That field decides whether input reaches the
 * server and whether a file drag out of the window may begin. The class also exposes bindable
 * state for the screen resolution menu, view-only mode, secure desktop and idle or redraw status
 * text, and saves some user choices to RaConfig.
 */
using GalroLio.Client;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.SystemInfo;
using GalroLio.Wpf.Controls;
using GalroLio.Wpf.Utils;
using GalroLio.WinApi;

using TorbeRo.Shared;
using TorbeRo.Shared.WPF;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using MouseEventArgs = GalroLio.Client.MouseEventArgs;
using KeyboardEventArgs = GalroLio.Client.KeyboardEventArgs;

namespace GalroLio.Wpf.ViewModel;

[Obfuscation(Feature = "renaming", Exclude = true)]
public abstract class RemoteDesktopWindowVMBase: DisplaySessionWindowVMBase {
    /// <summary>
    /// Owner class name used as the prefix of every Logger.Error source string in this class.
    /// </summary>
    private readonly string _clsName;

    public ICommand ToggleMonitorViewCommand { get; protected set; }
    public ICommand ToggleScreenResolutionCommand { get; protected set; }

    public ICommand CloseWindowCommand { get; protected set; }

    private string _screenResolutionsMenuTitle;
    private bool _screenResolutionsDataExists;
    private ObservableCollection<ScreenResolutionUi> _screenResolutions;

    private readonly MouseEvents _mouseEvents = new();
    private readonly MouseEventsLL _mouseEventsLL = new();
    protected readonly KeyboardEvents _keyboardEvents = new();

    private bool _isControlEnabled;
    /// <summary>
    /// Holds the server monitor Index (not the position in the active monitor list) of the image
    /// under the mouse, or -1 when the mouse is outside every image; -1 stops mouse forwarding.
    /// </summary>
    private int _monitorIndexWithMouse = -1;

    // feature: drag out files
    public bool MouseIsInToolbox;
    /// <summary>
    /// Re-entrancy guard so ResolveStartFilesDragOut cannot start a second drag while one is being
    /// resolved.
    /// </summary>
    bool _resolveStartFilesDragOutInProgress;
    /// <summary>
    /// One-shot timer that disposes itself inside its own callback.
    /// </summary>
    Timer _filesDragOutDetectingTimer;

    /// <summary>
    /// Stays true while the reserved key combination dialog is open, so a repeated request does not
    /// stack a second dialog.
    /// </summary>
    bool _isApplyReservedKeyCombinationControlVisible;
    DropHelper _dropHelper;

    private bool _isIdleMode;
    private bool _isServerReconnectionInProgress;
    private bool _isServerRedrawInProgress;
    private string _extraComment;

    private bool _isOnSecureDesktop;


    protected abstract OutgoingConnection OutgoingConnection { get; }

    protected abstract void OnKeyboardEvent(List<KeyboardBriefInput> keyboardBriefInputs);
    protected abstract void OnMouseEvent(int monitorIndex, List<MouseBriefInput> mouseBriefInputs);
    public abstract void OnFilesDropEvent(int monitorIndex, WinApiCommon.PointApi mousePoint, string filesInfo);

    protected abstract int ActiveMonitorIndex();
    protected abstract bool GetIsOneMonitorPerWindow();
    protected abstract ObservableCollection<MonitorParameters> Monitors { get; }

    protected abstract void OnSecureDesktopUpdated(bool newValue);



    //
    // Constructor
    //
    protected RemoteDesktopWindowVMBase(string ownerClsName)
        : base(ownerClsName) {
        _clsName = ownerClsName;

        // Bound to the hiding ToggleFullScreenMode below, so toggling through the command also
        // persists the mode.
        FullScreenCommand = new CustomCommand(ToggleFullScreenMode);
    }

    //
    // Main OnLoad event
    //
    protected void OnLoaded(Window senderWindow, DialogWindowVM viewModel) {
        try {
            // Base loading runs first; each input handler is then subscribed before its Hook call.
            // Any exception is logged and swallowed, so hooks attached before the failure stay
            // attached.
            base.OnLoaded(senderWindow, viewModel);

            // subscribe mouse/keyboard event handlers
            _mouseEvents.MouseEventHandler += MouseEventHandlerLocal;
            _mouseEvents.Hook(Handle);

            _mouseEventsLL.MouseEventLLHandler += MouseEventLLHandlerLocal;
            _mouseEventsLL.Hook(Handle);

            _keyboardEvents.KeyboardEventHandler += KeyboardEventHandlerLocal;
            _keyboardEvents.ApplyRkcModeCfgRequestEventHandler += ApplyRkcModeCfgRequestEventHandlerLocal;
            _keyboardEvents.Hook(Handle);
        } catch (Exception e) {
            Logger.Error(_clsName + ".OnLoaded", e);
        }
    }

    // use it after initialization only
    public void RestoreWindowLocationOnStart(Window thisWindow, IntPtr callerWindowHandle) {
        try {
            var monitorInfo = WinMonitors.MonitorInfoFromWindow(callerWindowHandle);

            // A sub window prefers the first monitor, in index order, that differs from the
            // caller's monitor and for which the caller's monitor IsBefore it; if none matches,
            // the caller's monitor is kept.
            if (thisWindow.GetType() == typeof(RemoteDesktopSubWindow)) {
                var monitorsInfo = new MonitorsInfo();
                if (monitorsInfo.Count > 0) {
                    for (int i = 0; i < monitorsInfo.Count; i++) {
                        MonitorInfo mi = monitorsInfo.MonitorInfoByIndex(i);

                        if (!mi.WinHandle.Equals(monitorInfo.WinHandle) && monitorInfo.IsBefore(mi)) {
                            monitorInfo = mi;
                            break;
                        }
                    }
                }
            }

            // fall back to primary monitor (it should not happen)
            monitorInfo ??= new MonitorsInfo().PrimaryMonitorInfo();

            DefaultMonitorHandle = monitorInfo.WinHandle;

            var rect = monitorInfo.GetWorkRectScaled();

            // Example: a scaled work area of 1920x1040 gives a window of 1440x780.
            thisWindow.Width = (int)(rect.Width * 0.75);
            thisWindow.Height = (int)(rect.Height * 0.75);

            var needCenter = false;

            // The main window is centred only when another window of the same exact type is
            // already open, and otherwise restores its saved location; sub windows are always
            // centred.
            if (thisWindow.GetType() == typeof(RemoteDesktopWindow)) {
                needCenter = AnotherWindowsExist(thisWindow);
            } else {
                needCenter = true;
            }

            if (needCenter) {
                WindowPosition.CenterScreen(thisWindow, DefaultMonitorHandle);
            } else {
                thisWindow.RestoreWindowLocation(this);
            }
        } catch (Exception e) {
            Logger.Error(_clsName + ".RestoreWindowConfigOnStart", e);
        }
    }

    /// <summary>
    /// Compares exact runtime types, so windows of derived types do not count as another window.
    /// </summary>
    private static bool AnotherWindowsExist(Window thisWindow) {
        foreach (Window window in Application.Current.Windows) {
            if (thisWindow != window && window.GetType() == thisWindow.GetType()) {
                return true;
            }
        }

        return false;
    }

    protected new void OnClosing() {
        // Detaches the same three hooks that OnLoaded attached, after the base closing logic.
        base.OnClosing();

        // unsubscribe main mouse/keyboard event handlers
        _mouseEvents.Unhook();
        _mouseEventsLL.Unhook();
        _keyboardEvents.Unhook();
    }

    protected string ActiveMonitorTitle() {
        // Builds a throwaway MonitorParameters only to reuse its DisplayName text for the active
        // monitor.
        var activeMonitor = OutgoingConnection.ServerScreenConfig.ActiveMonitorByIndex(ActiveMonitorIndex());
        var isPrimary = activeMonitor.Index == OutgoingConnection.ServerScreenConfig.PrimaryMonitorIndex;
        var item = new MonitorParameters(activeMonitor.Index, isPrimary, true);

        return item.DisplayName;
    }




    public bool IsOneMonitorPerWindow => GetIsOneMonitorPerWindow();

    public bool IsMultipleMonitorsPerWindow => !GetIsOneMonitorPerWindow();

    protected new void ToggleFullScreenMode(object emptyObject) {
        // After the base toggle, the new FullScreenMode is written to the client config and saved
        // straight away.
        base.ToggleFullScreenMode(emptyObject);

        RaConfig.Instance.ClientConfig.FullScreenMode = FullScreenMode;
        RaConfig.Instance.Save();
    }




    /// <summary>
    /// Looks up the active monitor in Monitors by Index. If no entry matches, the current list and
    /// title are left unchanged. If the entry has no resolutions, ScreenResolutions becomes null
    /// and the old title stays.
    /// </summary>
    protected void SetScreenResolutions() {
        var item = Monitors.FirstOrDefault(item => item.Index == ActiveMonitorIndex());

        if (item is null) {
            return;
        }

        ScreenResolutions = item.ScreenResolutions;

        if (ScreenResolutions is null) {
            return;
        }

        var activeScreenResolutionUi = ScreenResolutions.FirstOrDefault(r => r.IsActive);

        // Dsc of the entry marked active fills the menu title; with no active entry, null is
        // passed to the format.
        ScreenResolutionsMenuTitle = string.Format(Properties.Resources.mnuScreenResolution, activeScreenResolutionUi?.Dsc);
    }

    /// <summary>
    /// Builds the resolution list for one server monitor. The monitor's current size is the
    /// fallback default when DefaultMonitorResolutions is null or has no entry at monitorIndex.
    /// Example: with 2 defaults and monitorIndex 2, Count - 1 = 1 &lt; 2, so the current size is
    /// used. Errors are logged and give null.
    /// </summary>
    protected ObservableCollection<ScreenResolutionUi> GetScreenResolutions(int monitorIndex) {
        var activeMonitor = OutgoingConnection.ServerScreenConfig.ActiveMonitorByIndex(monitorIndex);

        if (activeMonitor is null) {
            return null;
        }

        var screenResolutionItemUi = new ScreenResolution(activeMonitor.Size);

        try {
            var defaultScreenResolution =
                OutgoingConnection.ServerScreenConfig.DefaultMonitorResolutions is null ||
                OutgoingConnection.ServerScreenConfig.DefaultMonitorResolutions.Count - 1 < monitorIndex
                    ? screenResolutionItemUi
                    : OutgoingConnection.ServerScreenConfig.DefaultMonitorResolutions[monitorIndex];

            return ScreenResolutionUi.GetCollection(monitorIndex, activeMonitor.Resolutions, screenResolutionItemUi,
                defaultScreenResolution);
        } catch (Exception exception) {
            Logger.Error(_clsName + ".GetScreenResolutions", exception);

            return null;
        }
    }

    public string ScreenResolutionsMenuTitle {
        get => _screenResolutionsMenuTitle;
        set {
            _screenResolutionsMenuTitle = value;
            OnPropertyChanged(nameof(ScreenResolutionsMenuTitle));
        }
    }

    public bool ScreenResolutionsDataExists {
        get => _screenResolutionsDataExists;
        set {
            _screenResolutionsDataExists = value;
            OnPropertyChanged(nameof(ScreenResolutionsDataExists));
        }
    }

    public ObservableCollection<ScreenResolutionUi> ScreenResolutions {
        get => _screenResolutions;
        set {
            _screenResolutions = value;
            // Recomputed on each assignment, so a null or empty collection always turns
            // ScreenResolutionsDataExists off.
            ScreenResolutionsDataExists = _screenResolutions != null && _screenResolutions.Count > 0;
            OnPropertyChanged(nameof(ScreenResolutions));
        }
    }

    public bool IsControlEnabled {
        get => _isControlEnabled;
        set {
            _isControlEnabled = value;
            OnPropertyChanged(nameof(IsControlEnabled));
            // IsViewOnly is derived from this flag, so it must be notified as well.
            OnPropertyChanged(nameof(IsViewOnly));
        }
    }

    public bool IsViewOnly => !_isControlEnabled;

    public bool ClipboardSharingEnabled => RaConfig.Instance.ClientConfig.ClipboardSharingEnabled;

    public bool DragDropFilesEnabled => RaConfig.Instance.ClientConfig.DragDropFilesEnabled;

    public bool MouseIsInImageArea => _monitorIndexWithMouse >= 0;

    /// <summary>
    /// Converts between an image position in the window and a server monitor Index. With one image
    /// the getter always returns 0; with more, it returns the position in ActiveMonitors, or -1
    /// when no image holds the mouse.
    /// </summary>
    public int ImageIndexWithMouse {
        get {
            var result = 0;

            if (Images.Count > 1) {
                result = OutgoingConnection.ServerScreenConfig.ActiveMonitors.FindIndex(item => item.Index == _monitorIndexWithMouse);
            }

            return result;
        }

        set {
            if (value < 0) {
                _monitorIndexWithMouse = -1;
                return;
            }
            // Maps the position back to the monitor Index; a position beyond ActiveMonitors
            // throws.
            _monitorIndexWithMouse = OutgoingConnection.ServerScreenConfig.ActiveMonitors[value].Index;
        }
    }

    public void OnImageMouseEnter(object senderImage) {
        // The Image Tag carries the monitor index as text; a tag that does not parse leaves the
        // current value untouched.
        if (int.TryParse(((Image)senderImage).Tag.ToString(), out int monitorIndex)) {
            _monitorIndexWithMouse = monitorIndex;
        }
    }

    public void OnImageMouseLeave(object senderImage) {
        // Clears only when leaving the image that is currently recorded, so a late leave from the
        // previous image cannot undo a newer enter.
        if (!int.TryParse(((Image)senderImage).Tag.ToString(), out int monitorIndex) || _monitorIndexWithMouse != monitorIndex) {
            return;
        }
        _monitorIndexWithMouse = -1;

        // Leaving an image with the button held may be the start of dragging remote files out of
        // the window.
        ResolveStartFilesDragOut();
    }

    /// <summary>
    /// Proceeds only when drag-and-drop is enabled in config, the left button is down, and the
    /// remote side has file data to offer.
    /// </summary>
    private void ResolveStartFilesDragOut() {
        if (_resolveStartFilesDragOutInProgress) {
            return;
        }

        // check if the app allows drag out files
        if (!RaConfig.Instance.ClientConfig.DragDropFilesEnabled) {
            return;
        }

        // check primary mouse button is pressed
        if (!WinApiInput.KeyIsDown(WinApiCommon.VirtualKey.LBUTTON)) {
            return;
        }

        _resolveStartFilesDragOutInProgress = true;

        // With one monitor per window the drag starts at once. Otherwise it starts only if, after
        // 100 ms, the mouse is over no image.
        if (DragDropFiles.Instance.ContainsData) {
            if (IsOneMonitorPerWindow) {
                StartFilesDragOut();
            } else {
                StartFilesDragOutDetecting();
            }
        }

        _resolveStartFilesDragOutInProgress = false;
    }

    private void StartFilesDragOutDetecting() {
        // Due once after 100 ms with no period. The callback runs off the UI thread, so
        // StartFilesDragOut is marshalled through WpfHelper.InvokeMethod, which is needed because
        // WPF DoDragDrop must run on the UI thread.
        _filesDragOutDetectingTimer = new(_ => {
            _filesDragOutDetectingTimer.Dispose();

            if (MouseIsInImageArea) {
                return;
            }

            WpfHelper.InvokeMethod(StartFilesDragOut);
        }, null, 100, Timeout.Infinite);
    }

    private void StartFilesDragOut() {
        // prevent sudden drop cancelling from server side
        {
            // Two entries: the first has no flags, so it is a key press; the second has the KeyUp
            // flag.
            OnKeyboardEvent(new(2) {
                new() { VirtualKeyCode = (int)WinApiCommon.VirtualKey.ESCAPE },
                new() { VirtualKeyCode = (int)WinApiCommon.VirtualKey.ESCAPE, Flags = (int)WinApiCommon.KeyboardEventFlags.KeyUp }
            });
        }

        // Drags the temp file prepared for the remote files, using the displayed bitmap as the
        // image; a null structure means no drag is started.
        var fileDragStructure = DragHelper.FileDragPrepare(DragDropFiles.Instance.TempFile, DragDropFiles.Instance.GetDisplayedFileBitmap());

        if (fileDragStructure is not null) {
            // Blocks until the drop ends, and allows only a copy effect.
            System.Windows.DragDrop.DoDragDrop(OwnerWindow, fileDragStructure, DragDropEffects.Copy);
        }
    }

    /// <summary>
    /// Drops the event while a modal control is up, the mouse is over the toolbox, outside every
    /// image, or during a server redraw.
    /// </summary>
    private void MouseEventHandlerLocal(object sender, MouseEventArgs args) {
        if (!ModalControls.IsMainControlEnabled) {
            return;
        }

        if (MouseIsInToolbox) {
            return;
        }

        // ignore the event if the mouse is out of the image area
        if (_monitorIndexWithMouse < 0) {
            return;
        }

        if (IsServerRedrawInProgress) {
            return;
        }

        try {
            MousePositionCorrector mousePositionCorrector = null;
            var mouseBriefInputs = new List<MouseBriefInput>();

            foreach (var item in args.MouseBriefInputsExt) {
                // Only absolute points are remapped. The corrector is built once per batch from
                // the first absolute item's scale factors. Points that fall outside the image are
                // dropped.
                if ((item.Flags & (int)WinApiCommon.MouseEventFlags.Absolute) > 0) {
                    // convert point
                    mousePositionCorrector ??= new(this, item.ScaleFactorX, item.ScaleFactorY);

                    var mouseBriefInput = CreateMouseBriefInput(item, mousePositionCorrector);

                    if (mouseBriefInput is not null) {
                        mouseBriefInputs.Add(mouseBriefInput);
                    }
                } else {
                    // absolute point is not supposed by the MouseBriefInput.Flags
                    mouseBriefInputs.Add(item);
                }
            }

            // Sent even when every point was filtered out, so the list can be empty.
            OnMouseEvent(_monitorIndexWithMouse, mouseBriefInputs);
        } catch (Exception e) {
            Logger.Error(_clsName + ".MouseEventHandlerLocal", e);
        }
    }

    private void MouseEventLLHandlerLocal(object sender, MouseEventLLArgs args) {
        if (!ModalControls.IsMainControlEnabled) {
            return;
        }

        if (IsServerRedrawInProgress) {
            return;
        }

        // Only the Out state matters here; other positions are handled by the normal mouse hook.
        if (args.PositionState == MouseEventsLL.PositionState.Out) {
            // force disabling of _imageIndexWithMouse in the case if mouse move outside main window area
            // in order to avoid mouse leave event without BZ

            // reset image index due to mouse is out of the app
            _monitorIndexWithMouse = -1;

            // check for drag
            ResolveStartFilesDragOut();
        }
    }

    /// <summary>
    /// Maps a window point to remote pixels as (value - delta) * coeff; for example, X 500 with
    /// XDelta 100 and XCoeff 1.5 gives 600. The bounds check is inclusive of ImageWidth and
    /// ImageHeight, and returns null when the point is outside.
    /// </summary>
    private MouseBriefInput CreateMouseBriefInput(MouseBriefInputExt item, MousePositionCorrector mousePositionCorrector) {
        var mouseBriefInput = new MouseBriefInput {
            X = (int)((item.X - mousePositionCorrector.XDelta) * mousePositionCorrector.XCoeff),
            Y = (int)((item.Y - mousePositionCorrector.YDelta) * mousePositionCorrector.YCoeff),
            Flags = item.Flags,
            MouseData = item.MouseData
        };

        // filter off cases when points are beyond the display board
        if (mouseBriefInput.X >= 0 && mouseBriefInput.X <= ImageWidth && mouseBriefInput.Y >= 0 && mouseBriefInput.Y <= ImageHeight) {
            // When the bitmap is shown at a non-100% size mode, the value is descaled back to
            // server pixels.
            if (BitmapSizeMode != BitmapSizeMode.Size100) {
                mouseBriefInput.X = RaBitmapSize.DescaleValue(mouseBriefInput.X, BitmapSizeMode);
                mouseBriefInput.Y = RaBitmapSize.DescaleValue(mouseBriefInput.Y, BitmapSizeMode);
            }

            return mouseBriefInput;
        }

        return null;
    }

    /// <summary>
    /// Returns the toolbox's top-left corner in window coordinates with its actual size. An empty
    /// default Rect is returned when the element is missing, is not a Grid, or the transform fails.
    /// </summary>
    private Rect GetToolBoxRect() {
        try {
            var toolbox = (Grid)OwnerWindow.FindName("toolbox");
            return toolbox is null
                ? default
                : new(toolbox.TransformToAncestor(OwnerWindow).Transform(new(0, 0)), new Size(toolbox.ActualWidth, toolbox.ActualHeight));
        } catch (Exception e) {
            Logger.Error(_clsName + ".GetToolboxRect", e);

            return default;
        }
    }

    /// <summary>
    /// Reports through DisabledStateValue why input was not forwarded: Any while a modal control is
    /// shown or no data transfer is running, NotSupported when control is off.
    /// </summary>
    private void KeyboardEventHandlerLocal(object sender, KeyboardEventArgs args) {
        if (!ModalControls.IsMainControlEnabled || OutgoingConnection.State != SioState.SioDataTransfer) {
            args.DisabledStateValue = KeyboardEventArgs.DisabledState.Any;
            return;
        }

        // The monitor view toggle runs locally even in view-only mode, is never forwarded, and
        // leaves DisabledStateValue unchanged.
        if (args.DetectedKeyCombinations.ToggleMonitorView) {
            ToggleMonitorViewCommand.Execute(null);
            return;
        }

        if (!OutgoingConnection.ControlEnabled) {
            args.DisabledStateValue = KeyboardEventArgs.DisabledState.NotSupported;
            return;
        }

        args.DisabledStateValue = KeyboardEventArgs.DisabledState.NotDisabled;

        OnKeyboardEvent(args.KeyboardBriefInputs);
    }

    /// <summary>
    /// Opens the reserved key combination dialog on the UI thread, only when control is enabled and
    /// no such dialog is already open.
    /// </summary>
    private void ApplyRkcModeCfgRequestEventHandlerLocal(object sender, ApplyRkcModeCfgRequestEventArgs e) {
        if (!OutgoingConnection.ControlEnabled) {
            return;
        }

        if (_isApplyReservedKeyCombinationControlVisible) {
            return;
        }

        WpfHelper.InvokeMethod(() => {
            try {
                var applyReservedKeyCombinationControl = new ApplyReservedKeyCombinationControl();

                var viewModel = (ApplyReservedKeyCombinationVM)applyReservedKeyCombinationControl.DataContext;
                viewModel.KeyCombination = e.KeyCombination;

                viewModel.Closed += (_, _) => {
                    // Only a positive dialog result saves the chosen mode and marks it configured;
                    // on any close the visibility flag is cleared.
                    if (viewModel.DialogResult.FromObject()) {
                        RaConfig.Instance.ClientConfig.ApplyReservedKeyCombinationsMode = viewModel.ApplyRkcMode.Mode;
                        RaConfig.Instance.ClientConfig.ApplyReservedKeyCombinationsModeConfigured = true;
                        RaConfig.Instance.Save();
                    }

                    _isApplyReservedKeyCombinationControlVisible = false;
                };

                // Set before Show so a request arriving while the dialog is open is ignored.
                _isApplyReservedKeyCombinationControlVisible = true;
                ModalControls.Show(new() { UserControl = applyReservedKeyCombinationControl });
            } catch (Exception exception) {
                Logger.Error(_clsName + ".ApplyRkcModeCfgRequestEventHandlerLocal", exception);
            }
        });
    }

    /// <summary>
    /// Created lazily on first access and reused afterwards.
    /// </summary>
    public DropHelper DropHelper => _dropHelper ??= new(OwnerWindow, this);

    /// <summary>
    /// Handles files dropped onto the window. The drop point is converted and mapped like a mouse
    /// event, and the files are serialized. The drop is abandoned on empty file data or a point
    /// outside the image.
    /// </summary>
    public void OnFilesDropEvent(WinApiCommon.PointApi mousePoint, string[] files) {
        if (!ModalControls.IsMainControlEnabled) {
            return;
        }

        if (MouseIsInToolbox) {
            return;
        }

        if (IsServerRedrawInProgress) {
            return;
        }

        var mouseBriefInputExt = new MouseBriefInputExt();
        MouseEvents.ConvertToMouseBriefInputExt(Handle, mousePoint, ref mouseBriefInputExt);
        var mousePositionCorrector = new MousePositionCorrector(this, mouseBriefInputExt.ScaleFactorX, mouseBriefInputExt.ScaleFactorY);

        var mouseBriefInput = CreateMouseBriefInput(mouseBriefInputExt, mousePositionCorrector);

        // Called with the raw drop point before _monitorIndexWithMouse is read below.
        mousePositionCorrector.ResolveImageIndex(new(mousePoint.X, mousePoint.Y));

        var filesInfo = ClipboardFiles.Instance.SerializeFiles(files.ToList());

        if (string.IsNullOrEmpty(filesInfo)) {
            return;
        }

        // the drop point is beyond the display board
        if (mouseBriefInput is null) {
            return;
        }

        // Forwards to the abstract overload with the monitor index and the remote coordinates.
        OnFilesDropEvent(_monitorIndexWithMouse,
            new() {
                X = mouseBriefInput.X,
                Y = mouseBriefInput.Y
            },
            filesInfo);
    }

    public bool IsIdleMode {
        get => _isIdleMode;
        set {
            _isIdleMode = value;
            UpdateExtraComment();
        }
    }

    public bool IsServerReconnectionInProgress {
        get => _isServerReconnectionInProgress;
        set {
            _isServerReconnectionInProgress = value;
            UpdateExtraComment();
            // Reconnection also changes whether the secure desktop flag can be true, so it is
            // re-evaluated here.
            EvalIsOnSecureDesktop();
        }
    }

    public bool IsServerRedrawInProgress {
        get => _isServerRedrawInProgress;
        set {
            _isServerRedrawInProgress = value;
            UpdateExtraComment();
        }
    }

    public string ExtraComment {
        get => _extraComment;
        set {
            _extraComment = value;
            OnPropertyChanged(nameof(ExtraComment));
        }
    }

    /// <summary>
    /// Idle mode has priority over redraw, and idle text has a variant for reconnection; when
    /// neither applies the comment becomes empty.
    /// </summary>
    private void UpdateExtraComment() {
        var comment = string.Empty;

        if (_isIdleMode) {
            comment = _isServerReconnectionInProgress
                ? string.Format(Properties.Resources.strClientScreenIsInIdleModeForReconnectionReason, RaConfigStatic.ProductDisplayName)
                : Properties.Resources.strClientScreenIsInIdleMode;
        } else if (_isServerRedrawInProgress) {
            comment = Properties.Resources.strScreenRedrawIsInProgress;
        }

        ExtraComment = comment;
    }

    public bool IsOnSecureDesktop {
        get => _isOnSecureDesktop;
        set {
            // The subclass hook runs only on an actual change, while both notifications fire on
            // every assignment.
            if (_isOnSecureDesktop != value) {
                _isOnSecureDesktop = value;
                OnSecureDesktopUpdated(value);
            }

            OnPropertyChanged(nameof(IsOnSecureDesktop));
            OnPropertyChanged(nameof(IsNotOnSecureDesktop));
        }
    }

    public bool IsNotOnSecureDesktop => !_isOnSecureDesktop;

    protected void EvalIsOnSecureDesktop() {
        // True only during data transfer while the connection reports the secure desktop.
        IsOnSecureDesktop = OutgoingConnection.State == SioState.SioDataTransfer && OutgoingConnection.OnSecureDesktop;
    }

    /// <summary>
    /// Reads and writes the window background colour in the personalization config.
    /// </summary>
    protected override int BackgroundColorConfigValue {
        get => RaConfig.Instance.PersonalizationConfig.RdwBackColor;
        set => RaConfig.Instance.PersonalizationConfig.RdwBackColor = value;
    }
}
