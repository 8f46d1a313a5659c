using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using CommonOsObjects = GalroLio.CommonHelpers.CommonOsObjects;
using Drawing = System.Drawing;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.SystemInfo;
using GalroLio.WinApi;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf.Shared.WPF.Controls;

[Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
public partial class AutoExpandPanel : Window, INotifyPropertyChanged
{
    private const string ClsName = "AutoExpanPanel";
    private readonly DialogWindowVM _dataContextDialog;
    private DockWpfWindow _dockWindow;
    private Window _thisShadow;
    private WrapPanel _toolRotatePanel;
    private bool _isRotatePanel;
    private List<FrameworkElement> _listMiniToolBarControls;
    private FrameworkElement _contentControlPresenter;
    private FrameworkElement _contentMiniToolBarControlLeft;
    private FrameworkElement _contentMiniToolBarControlRight;
    private FrameworkElement _contentMiniToolBarControlTop;
    private FrameworkElement _contentMiniToolBarControlBottom;
    private readonly List<FrameworkElement> _listElementsToolTitle = new();
    private PlacementMode _placementModePopup = PlacementMode.Top;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    public class ParamAutoExpanPanel
    {
        private bool _isRotatePanel;
        public WrapPanel ToolRotatePanel { get; set; }
        public IEnumerable<string> ListElementNameToolTitle { get; set; }
        public FrameworkElement MiniToolBarControlPattern { get; set; }
        public object MiniToolBarViewModelPattern { get; set; }
        public object MiniToolBarViewModelSourceControl { get; set; }
        public Action<object, object> InitFieldsViewModelMiniToolBar;

        public bool IsRotatePanel
        {
            get => _isRotatePanel;
            set { _isRotatePanel = value; }
        }
    }

    #region Properties
    /// <summary>
    ///   Get ContentControlPresenter
    /// </summary>
    public FrameworkElement ContentControlPresenter
    {
        get => _contentControlPresenter;
        set
        {
            _contentControlPresenter = value;
            OnPropertyChanged(nameof(ContentControlPresenter));
        }
    }
    public FrameworkElement ContentMiniToolBarControlLeft
    {
        get => _contentMiniToolBarControlLeft;
        set
        {
            _contentMiniToolBarControlLeft = value;
            OnPropertyChanged("ContentMiniToolBarControlLeft");
        }
    }
    public FrameworkElement ContentMiniToolBarControlRight
    {
        get => _contentMiniToolBarControlRight;
        set
        {
            _contentMiniToolBarControlRight = value;
            OnPropertyChanged("ContentMiniToolBarControlRight");
        }
    }
    public FrameworkElement ContentMiniToolBarControlTop
    {
        get => _contentMiniToolBarControlTop;
        set
        {
            _contentMiniToolBarControlTop = value;
            OnPropertyChanged("ContentMiniToolBarControlTop");
        }
    }
    public FrameworkElement ContentMiniToolBarControlBotton
    {
        get => _contentMiniToolBarControlBottom;
        set
        {
            _contentMiniToolBarControlBottom = value;
            OnPropertyChanged("ContentMiniToolBarControlBotton");
        }
    }
    public UserControl UserControl => ContentControlPresenter as UserControl;
    /// <summary>
    /// The setter stores nothing. It only enables the mini toolbars when collapsed and disables
    /// them otherwise. The getter reports false until the dock window exists.
    /// </summary>
    public bool IsCollapsed
    {
        get => (_dockWindow != null) && _dockWindow.IsCollapsed;
        set
        {
            if (value)
            {
                SetMiniToolBarControlIsEnabled(true);
                return;
            }
            SetMiniToolBarControlIsEnabled(false);
        }
    }

    private void SetMiniToolBarControlIsEnabled(bool value)
    {
        if (_listMiniToolBarControls == null)
        {
            return;
        }
        foreach (FrameworkElement element in _listMiniToolBarControls)
        {
            element.IsEnabled = value;
        }
    }

    public bool IsClosed { get; set; } = false;
    public bool IsPinned
    {
        get => _dockWindow.IsPinned;
        // Setting this before the dock window exists is ignored.
        set
        {
            if (_dockWindow == null)
            {
                return;
            }
            _dockWindow.IsPinned = value;
        }
    }
    public Orientation Orientation { get; set; }

    #endregion

    #region Llamada Inicial al Panel y Posicionamiento

    public AutoExpandPanel()
    {
        InitializeComponent();
    }

    public AutoExpandPanel(DialogWindowVM viewModel, UserControl userControl, ParamAutoExpanPanel param = null) : this()
    {
        _dataContextDialog = viewModel;
        DataContext = viewModel;
        ContentControlPresenter = userControl;
        InitToolElement(param);
    }

    private void InitToolElement(ParamAutoExpanPanel param)
    {
        if (param != null)
        {
            if (param.ListElementNameToolTitle != null)
            {
                // Names are looked up in the content's name scope. Missing names and elements that
                // aren't FrameworkElements are skipped. The elements found are hidden in vertical
                // layout and shown in horizontal layout.
                foreach (string nameElement in param.ListElementNameToolTitle)
                {
                    object element = ContentControlPresenter.FindName(nameElement);
                    if (element != null)
                    {
                        if (element is FrameworkElement frameworkElement)
                        {
                            _listElementsToolTitle.Add(frameworkElement);
                        }
                    }
                }
            }
            _toolRotatePanel = param.ToolRotatePanel;
            _isRotatePanel = param.IsRotatePanel;
            InitMiniToolBar(param.MiniToolBarControlPattern, param.MiniToolBarViewModelPattern);
            // The view model setup callback runs only when a mini toolbar pattern was given.
            if (param.MiniToolBarControlPattern != null)
            {
                param.InitFieldsViewModelMiniToolBar(param.MiniToolBarViewModelPattern, param.MiniToolBarViewModelSourceControl);
            }
        }
    }

    /// <summary>
    /// Crea los controles contenedores de los controles MiniToolBar para la ventana Expand
    /// Se invoca desde el constructos de la clase principal.
    /// </summary>
    public void InitMiniToolBar(FrameworkElement controlPattern, object viewModelPattern)
    {
        if (controlPattern == null)
        {
            return;
        }
        var type = controlPattern.GetType();
        var type1 = viewModelPattern.GetType();
        if (type != null)
        {
            ContentMiniToolBarControlLeft = Activator.CreateInstance(type) as FrameworkElement;
            ContentMiniToolBarControlLeft.Name = "contentMiniToolBarLeft";
            ContentMiniToolBarControlRight = Activator.CreateInstance(type) as FrameworkElement;
            ContentMiniToolBarControlRight.Name = "contentMiniToolBarRight";
            ContentMiniToolBarControlTop = Activator.CreateInstance(type) as FrameworkElement;
            ContentMiniToolBarControlTop.Name = "contentMiniToolBatTop";
            ContentMiniToolBarControlBotton = Activator.CreateInstance(type) as FrameworkElement;
            ContentMiniToolBarControlBotton.Name = "contentMiniToolBarBotton";
        }
        _listMiniToolBarControls =
            new List<FrameworkElement>
            {
                ContentMiniToolBarControlLeft,
                ContentMiniToolBarControlRight,
                ContentMiniToolBarControlTop,
                ContentMiniToolBarControlBotton
            };

        foreach (FrameworkElement control in _listMiniToolBarControls)
        {
            // Removing the handler before adding it keeps it attached only once if this method
            // runs again.
            control.MouseEnter -= MiniToolBarControlMouseEnter;
            control.MouseEnter += MiniToolBarControlMouseEnter;
            var viewModel = Activator.CreateInstance(type1);
            control.DataContext = viewModel;
        }
    }

    /// <summary>
    /// Keeps the visible window, without its shadow margin, inside the monitor it is nearest to.
    /// Monitor pixels are divided by the scale factor to get WPF units. For example, at scale 1.5 a
    /// 2880 px wide screen is 1920 units wide, so a 400 wide panel at Left 1700 (right edge 2100)
    /// moves to X = 1520. Left and top are clamped first and right and bottom last. A panel larger
    /// than the screen therefore ends up aligned to the right and bottom edges, and its left or top
    /// may fall outside.
    /// </summary>
    private void FitWindowToScreen()
    {
        var monitorInfo = WinMonitors.MonitorInfoFromWindow(_dataContextDialog.Handle,
            WinApiMonitors.MonitorFromPointFlags.MONITOR_DEFAULTTONEAREST);
        // If the window's monitor can't be resolved, the primary monitor is used so the clamp
        // still runs.
        if (monitorInfo == null)
        {
            Logger.Error($"{ClsName}.FitWindowToScreen: MonitorInfoFromWindow failed, error={Marshal.GetLastWin32Error()}");
            var monitorsInfo = new MonitorsInfo();
            monitorInfo = monitorsInfo.PrimaryMonitorInfo();
        }
        // The shadow margin is taken off so only the panel body has to fit. The shadow may hang
        // past the screen edge.
        int winWidth = (int)ActualWidth - ((int)panelShadow.Margin.Left + (int)panelShadow.Margin.Right);
        int winHeight = (int)ActualHeight - ((int)panelShadow.Margin.Top + (int)panelShadow.Margin.Bottom);
        var targetRect = new Drawing.Rectangle((int)Left, (int)Top, winWidth, winHeight);
        Rect screenRect = new Rect(monitorInfo.ScreenRect.Left / monitorInfo.ScaleFactorX,
            monitorInfo.ScreenRect.Top / monitorInfo.ScaleFactorY,
            (monitorInfo.ScreenRect.Right - monitorInfo.ScreenRect.Left) / monitorInfo.ScaleFactorX,
            (monitorInfo.ScreenRect.Bottom - monitorInfo.ScreenRect.Top) / monitorInfo.ScaleFactorY);
        targetRect.X = Math.Max(targetRect.Left, (int)screenRect.Left);
        targetRect.Y = Math.Max(targetRect.Top, (int)screenRect.Top);
        if (screenRect.Right < targetRect.Width + targetRect.Left)
        {
            targetRect.X = (int)screenRect.Right - targetRect.Width;
        }
        if (screenRect.Bottom < targetRect.Height + targetRect.Top)
        {
            targetRect.Y = (int)screenRect.Bottom - targetRect.Height;
        }
        Left = targetRect.X;
        Top = targetRect.Y;
    }

    private void RestoreWindowLocation()
    {
        try
        {
            // With no saved settings for this window, the panel is centred horizontally at the
            // bottom of the primary work area and made topmost. For example, a 2880 px work area
            // at scale 1.5 is 1920 units, so a 400 wide panel gets Left = (1920 - 400) / 2 = 760.
            var winConfig = RaConfig.Instance.WindowsSettings.FirstOrDefault(a => a.Name == _dataContextDialog.WindowConfigName);
            if (winConfig == null)
            {
                var monitorInfoAutoPanel = new MonitorsInfo().PrimaryMonitorInfo();
                var rectMonitor = monitorInfoAutoPanel.WorkRect;
                Left = ((((rectMonitor.Right - rectMonitor.Left) / monitorInfoAutoPanel.ScaleFactorX) - Width) / 2);
                Top = (rectMonitor.Bottom / monitorInfoAutoPanel.ScaleFactorY) - Height;
                _dataContextDialog.Topmost = true;
            }
            else
            {
                // Orientation is applied before the location is restored because the size depends
                // on it (SizeToContent). UpdateLayout then refreshes Left, Top and the size before
                // docking starts.
                if (winConfig.OrientationVertical)
                {
                    VerticalOrientation();
                }
                else
                {
                    HorizontalOrientation();
                }
                BaseDialogExtension.RestoreWindowLocation(this, _dataContextDialog);
                UpdateLayout();
                if (_dockWindow.IsAutoExpandPanel && _dockWindow != null)
                {
                    // The docking point is moved 10 units inside the top-left corner so it lies
                    // within the window.
                    var point = new Drawing.Point((int)Left + 10, (int)Top + 10);
                    _dockWindow.StartDocking(point, winConfig.IsPinned);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("AutoExpanPanel.SetWindowPosition", ex);
        }
    }

    #endregion

    #region AutoExpandPanel

    /// <summary>
    /// Dragging is only for the borderless style, and it is blocked while the auto-expand panel is
    /// collapsed. StartMove receives the press point in screen coordinates.
    /// </summary>
    private void DialogWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (WindowStyle != WindowStyle.None)
        {
            return;
        }
        if (_dockWindow.IsAutoExpandPanel && _dockWindow.IsCollapsed)
        {
            return;
        }
        if (e.ChangedButton == MouseButton.Left)
        {
            try
            {
                _dockWindow.StartMove(DockWpfWindowHelper.ToWinPoint(PointToScreen(e.GetPosition(this))));
                DragMove();
                _isMouseCapture = true;
            }
            catch (Exception ex)
            {
                Logger.Error("Error on dialogWindow_OnMouseDown", ex);
            }
        }
    }

    /// <summary>
    /// Order matters. DockInit must run first because RestoreWindowLocation and the orientation
    /// methods use _dockWindow. FitWindowToScreen runs after the restore so a saved position on a
    /// monitor that no longer exists is pulled back on screen.
    /// </summary>
    private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
    {

        try
        {
            _dataContextDialog.OnLoaded(sender, e);
            DockInit();
            // The shadow window is built only once, even if Loaded fires again.
            if (_thisShadow == null)
            {
                var builder = new ShadowBuilder();
                _thisShadow = builder.CreateShadow(this);
            }
            RestoreWindowLocation();
            FitWindowToScreen();
            // Re-clamps after resolution or monitor changes. The subscription is dropped in the
            // Closed handler.
            CommonOsObjects.Monitors.SubscribeToDisplaySettingsChanged(SystemEvents_DisplaySettingsChanged);
        }
        catch (Exception ex)
        {
            Logger.Error("AutoExpanPanel.Loaded", ex);
        }

    }

    void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
    {
        FitWindowToScreen();
    }

    private void DialogWindow_Closing(object sender, CancelEventArgs e)
    {
        try
        {
            // The view model may cancel the close through e.
            _dataContextDialog.Closing(sender, e);
        }
        catch (Exception ex)
        {
            Logger.Error("AutoExpanPanel.Closing", ex);
        }
    }

    /// <summary>
    /// The location is saved before IsClosed is set. After IsClosed is set, the edge visibility
    /// setters and the orientation methods ignore late dock events.
    /// </summary>
    private void AutoExpanPanel_OnClosed(object sender, EventArgs e)
    {
        try
        {
            BaseDialogExtension.SaveWindowLocation(this, _dataContextDialog);
            CommonOsObjects.Monitors.UnsubscribeFromDisplaySettingsChanged(SystemEvents_DisplaySettingsChanged);
            IsClosed = true;
            _dockWindow?.ExitPinned();
        }
        catch (Exception ex)
        {
            Logger.Error("AutoExpanPanel.Closed", ex);
        }
    }

    /// <summary>
    /// Hovering a mini toolbar while collapsed sets KeepWindowClose. Entering an edge strip or the
    /// tool grid clears it again.
    /// </summary>
    private void MiniToolBarControlMouseEnter(object sender, MouseEventArgs e)
    {
        if (IsCollapsed)
        {
            KeepWindowClose = true;
        }
    }

    public bool IsPopupOpen { get; set; }

    private void MiniToolBarControlMouseLeave(object sender, MouseEventArgs e)
    {
        if (KeepWindowClose)
        {
            KeepWindowClose = false;
        }
    }

    private bool _keepWindowOpen;
    public bool KeepWindowOpen
    {
        get => _keepWindowOpen;
        set => _keepWindowOpen = value;
    }

    private bool _keepWindowClose;
    public bool KeepWindowClose
    {
        get
        {
            return _keepWindowClose;
        }
        set
        {
            if (_keepWindowClose == value)
            {
                return;
            }
            _keepWindowClose = value;
        }
    }

    public void SetIsFocused(bool focused)
    {
        if (_dockWindow != null)
        {
            _dockWindow.IsFocused = focused;
        }
    }

    /// <summary>
    /// While KeepWindowOpen is set, losing activation is not reported to the dock window as lost
    /// focus.
    /// </summary>
    private void AutoExpanPanel_OnDeactivated(object sender, EventArgs e)
    {
        if (KeepWindowOpen)
        {
            return;
        }
        SetIsFocused(false);
    }

    private void AutoExpanPanel_OnActivated(object sender, EventArgs e)
    {
        SetIsFocused(true);
    }

    public PlacementMode PlacementModePopup
    {
        get => _placementModePopup;
        set
        {
            _placementModePopup = value;
            OnPropertyChanged(nameof(PlacementModePopup));
        }
    }

    private void DialogWindow_OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        _isMouseCapture = false;
    }

    /// <summary>
    /// Docking counts as active for every mode except Center and Absolute. The popup placement is
    /// updated only when it matches the layout: Top or Bottom for a horizontal window, Left or
    /// Right for a vertical one. On a mismatch the previous placement stays. Center and Absolute
    /// are always applied.
    /// </summary>
    private void PlacementModeChanged(object sender, EventArgs args)
    {
        if (sender is not DockWpfWindow dockWindow)
        {
            return;
        }
        var mode = dockWindow.PlacementModePosition;
        _dataContextDialog.IsDocking = mode is not (PlacementMode.Center or PlacementMode.Absolute);
        if (mode is PlacementMode.Top or PlacementMode.Bottom)
        {
            if (dockWindow.IsVerticalWin)
            {
                return;
            }
        }
        if (mode is PlacementMode.Left or PlacementMode.Right)
        {
            if (!dockWindow.IsVerticalWin)
            {
                return;
            }
        }
        PlacementModePopup = mode;
    }

    private void DockInit()
    {
        try
        {
            var shadowMargin = new Drawing.Rectangle();
            // Falls back to 20 if the SizeEdge resource is missing or isn't a double.
            var sizeEdge = FindResource("SizeEdge") as double? ?? 20d;
            var pin = new DockWpfWindowParams
            {
                WpfWindow = this,
                MarginShadow = shadowMargin,
                ControlExpand = gridExpand,
                IsAutoExpandPanel = true,
                SizeEdge = sizeEdge,
                ListMiniToolBarControls = _listMiniToolBarControls
            };
            _dockWindow = new DockWpfWindow(pin);
            _dockWindow.PlacementModeChanged += PlacementModeChanged;
            // Called once by hand so IsDocking and the popup placement match the dock window's
            // starting state before any change event.
            PlacementModeChanged(_dockWindow, EventArgs.Empty);
            if (_dockWindow.IsAutoExpandPanel)
            {
                _dockWindow.ChangedEventEdgeShow += EventEdgeShowChanged;
            }
            InitEvents();
        }
        catch (Exception ex)
        {
            Logger.Error("AutoExpanPanel.DockInit", ex);
        }
    }

    private void InitEvents()
    {
        gridLeftEdge.MouseMove += Win_MouseMove;
        gridTopEdge.MouseMove += Win_MouseMove;
        gridRightEdge.MouseMove += Win_MouseMove;
        gridBottonEdge.MouseMove += Win_MouseMove;
        gridTool.MouseMove += Win_MouseMove;

        gridLeftEdge.MouseDown += DialogWindow_OnMouseDown;
        gridTopEdge.MouseDown += DialogWindow_OnMouseDown;
        gridRightEdge.MouseDown += DialogWindow_OnMouseDown;
        gridBottonEdge.MouseDown += DialogWindow_OnMouseDown;
        gridTool.MouseDown += DialogWindow_OnMouseDown;

        gridLeftEdge.MouseUp += DialogWindow_OnMouseUp;
        gridTopEdge.MouseUp += DialogWindow_OnMouseUp;
        gridRightEdge.MouseUp += DialogWindow_OnMouseUp;
        gridBottonEdge.MouseUp += DialogWindow_OnMouseUp;
        gridTool.MouseUp += DialogWindow_OnMouseUp;

        gridLeftEdge.MouseEnter += MiniToolBarControlMouseLeave;
        gridTopEdge.MouseEnter += MiniToolBarControlMouseLeave;
        gridRightEdge.MouseEnter += MiniToolBarControlMouseLeave;
        gridBottonEdge.MouseEnter += MiniToolBarControlMouseLeave;
        gridTool.MouseEnter += MiniToolBarControlMouseLeave;
    }

    #endregion

    #region MiniToolBar

    /// <summary>
    /// All four edge strips are cleared before one is set, so at most one is visible. Center keeps
    /// the shadow shown behind the panel. Any other mode parks the shadow off screen by its own
    /// size and collapses it.
    /// </summary>
    private void EventEdgeShowChanged(object sender, PlacementMode edgePlacementMode)
    {
        try
        {
            if (IsClosed)
            {
                return;
            }
            IsVisibleLeftEdge = false;
            IsVisibleRightEdge = false;
            IsVisibleTopEdge = false;
            IsVisibleBottonEdge = false;

            bool showAfterShadow = false;
            switch (edgePlacementMode)
            {
                case PlacementMode.Left:
                    IsVisibleLeftEdge = true;
                    break;
                case PlacementMode.Right:
                    IsVisibleRightEdge = true;
                    break;
                case PlacementMode.Top:
                    IsVisibleTopEdge = true;
                    break;
                case PlacementMode.Bottom:
                    IsVisibleBottonEdge = true;
                    break;
                case PlacementMode.Center:
                    showAfterShadow = true;
                    break;
                case PlacementMode.Absolute:
                    break;
                case PlacementMode.Relative:
                    break;
            }
            if (_thisShadow != null && _thisShadow.IsLoaded && !((ShadowWindow)_thisShadow).IsClosed)
            {
                if (showAfterShadow)
                {
                    ((ShadowWindow)_thisShadow).IsAfterShadowShow = true;
                }
                else
                {
                    ((ShadowWindow)_thisShadow).IsAfterShadowShow = false;
                    _thisShadow.Left = -_thisShadow.Width;
                    _thisShadow.Top = -_thisShadow.Height;
                    _thisShadow.Visibility = Visibility.Collapsed;
                }
            }
            UpdateOrientationMiniToolBar(edgePlacementMode);
        }
        catch (Exception ex)
        {
            Logger.Error("AutoExpanPanel.EventEdgeShowChanged", ex);
        }
    }

    /// <summary>
    /// Left and Right edges stack the toolbar vertically. Every other mode, Center included, lays
    /// it out horizontally.
    /// </summary>
    private void UpdateOrientationMiniToolBar(PlacementMode edgePlacementMode)
    {
        if (_listMiniToolBarControls == null)
        {
            return;
        }
        bool isVertical = edgePlacementMode is PlacementMode.Left or PlacementMode.Right;
        foreach (FrameworkElement element in _listMiniToolBarControls)
        {
            var pRotate = GetpPanelRotateMiniToolBar(element);
            pRotate.Orientation = isVertical ? Orientation.Vertical : Orientation.Horizontal;
        }
    }

    /// <summary>
    /// A mini toolbar is expected to be a UserControl whose Content is a StackPanel. Otherwise null
    /// is returned.
    /// </summary>
    private StackPanel GetpPanelRotateMiniToolBar(FrameworkElement element)
    {
        if ((element is not UserControl control))
        {
            return null;
        }
        return control.Content as StackPanel;
    }

    #endregion

    #region Rotate Panel
    /// <summary>
    /// Se usa para reemparezar el Drag y que se muestre el drag correcto (Horizontal o vertical).
    /// El usuario debe volver a pulsar con el mouse sobre la ventana y se será el drag correcto.
    /// </summary>
    private void DragWin()
    {
        try
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed && _isMouseCapture)
            {
                _toolRotatePanel?.UpdateLayout();
                _dockWindow.EndMove();
                var point = Mouse.GetPosition(this);
                point.X += 50;
                point.Y += 20;
                _dockWindow.StartMove(DockWpfWindowHelper.ToWinPoint(PointToScreen(point)));
                DragMove();
                _isMouseCapture = true;
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Error on DragWin", ex);
        }
    }

    /// <summary>
    /// While a drag is in progress, reaching a screen border switches the layout. Near the left or
    /// right border the panel turns vertical, and near the top or bottom it turns horizontal. The
    /// popup placement points away from that border. Positions are in screen pixels. On a 1920x1080
    /// monitor at the origin, the bands are X &gt; 1870, X &lt; 50, Y &gt; 980 (twice the range)
    /// and Y &lt; 25 (half the range). The checks run in order, so in a corner the vertical layout
    /// wins.
    /// </summary>
    private void Win_MouseMove(object sender, MouseEventArgs e)
    {
        if (_dockWindow.IsAutoExpandPanel)
        {
            _dockWindow.MouseInPanel();
        }
        if (_isRotatePanel)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed || _isMouseCapture == false)
            {
                return;
            }
            MonitorInfo screenMonitor = WinMonitors.MonitorInfoFromWindow(_dataContextDialog.Handle, WinApiMonitors.MonitorFromPointFlags.MONITOR_DEFAULTTONEAREST);
            double screenWidth = screenMonitor.ScreenRect.Right;
            double screenHeigth = screenMonitor.ScreenRect.Bottom;
            var range = 50;
            Drawing.Point point = Win32.GetMousePosition();
            if (point.X > screenWidth - range)
            {
                if (!_dockWindow.IsVerticalWin)
                {
                    // Capture is released before re-layout so the drag can be restarted by DragWin
                    // with the new size.
                    Mouse.Capture(null);
                    VerticalOrientation();
                    DragWin();
                }

                PlacementModePopup = PlacementMode.Left;
                return;
            }
            if (point.X < screenMonitor.ScreenRect.Left + range)
            {
                if (!_dockWindow.IsVerticalWin)
                {
                    Mouse.Capture(null);
                    VerticalOrientation();
                    DragWin();
                }
                PlacementModePopup = PlacementMode.Right;
                return;
            }
            if (point.Y > screenHeigth - range * 2)
            {
                if (_dockWindow.IsVerticalWin)
                {
                    Mouse.Capture(null);
                    HorizontalOrientation();
                    DragWin();
                }
                PlacementModePopup = PlacementMode.Top;
                return;
            }
            if (point.Y < screenMonitor.ScreenRect.Top + range / 2)
            {
                if (_dockWindow.IsVerticalWin)
                {
                    Mouse.Capture(null);
                    HorizontalOrientation();
                    DragWin();
                }
                PlacementModePopup = PlacementMode.Bottom;
            }
        }
    }

    /// <summary>
    /// UpdateLayout recomputes the size at once so a drag restarted right after uses the new
    /// dimensions. _dockWindow must already exist.
    /// </summary>
    private void VerticalOrientation()
    {
        if (IsClosed)
        {
            return;
        }
        _dockWindow.IsVerticalWin = true;
        Orientation = Orientation.Vertical;
        if (_toolRotatePanel != null)
        {
            _toolRotatePanel.Orientation = Orientation.Vertical;
        }
        foreach (FrameworkElement element in _listElementsToolTitle)
        {
            element.Visibility = Visibility.Collapsed;
        }
        UpdateLayout();
    }

    private void HorizontalOrientation()
    {
        if (IsClosed)
        {
            return;
        }
        _dockWindow.IsVerticalWin = false;
        Orientation = Orientation.Horizontal;
        if (_toolRotatePanel != null)
        {
            _toolRotatePanel.Orientation = Orientation.Horizontal;
        }
        foreach (FrameworkElement element in _listElementsToolTitle)
        {
            element.Visibility = Visibility.Visible;
        }
        UpdateLayout();
    }
    #endregion

    #region PropertyVisibilityEdge
    private bool _isVisibleLeftEdge;
    /// <summary>
    /// Ignored after close. A change is raised even when the value is the same.
    /// </summary>
    public bool IsVisibleLeftEdge
    {
        get => _isVisibleLeftEdge;
        set
        {
            if (IsClosed)
            {
                return;
            }
            _isVisibleLeftEdge = value;
            OnPropertyChanged("IsVisibleLeftEdge");
        }
    }

    private bool _isVisibleRightEdge;
    public bool IsVisibleRightEdge
    {
        get => _isVisibleRightEdge;
        set
        {
            if (IsClosed)
            {
                return;
            }
            _isVisibleRightEdge = value;
            OnPropertyChanged("IsVisibleRightEdge");
        }
    }

    private bool _isVisibleTopEdge;
    public bool IsVisibleTopEdge
    {
        get => _isVisibleTopEdge;
        set
        {
            if (IsClosed)
            {
                return;
            }
            _isVisibleTopEdge = value;
            OnPropertyChanged("IsVisibleTopEdge");
        }
    }

    private bool _isVisibleBottonEdge;
    public bool IsVisibleBottonEdge
    {
        get => _isVisibleBottonEdge;
        set
        {
            if (IsClosed)
            {
                return;
            }
            _isVisibleBottonEdge = value;
            OnPropertyChanged("IsVisibleBottonEdge");
        }
    }

    private bool _isMouseCapture;
    #endregion
} // Class
