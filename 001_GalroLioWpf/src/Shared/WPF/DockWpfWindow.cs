/*
 * Snaps a WPF window to the edges of its screen's working area and, for auto-expand panels, passes
 * the resulting edge to AutoExpandPanelAnimation. DockWpfWindowHelper converts between the
 * window's device-independent Left, Top and size and a screen-pixel System.Drawing.Rectangle,
 * caching an origin offset that must be reset before each fresh read. DockWpfWindowParams carries
 * the options. DockWpfWindow reacts to moves and resizes by reading Bounds, comparing it with the
 * working area, writing the snapped Bounds back and raising PlacementModeChanged when the edge
 * changes.
 */
using System;
using System.Drawing;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;


namespace GalroLio.Wpf.Shared.WPF {

    public class DockWpfWindowHelper {
        private readonly System.Windows.Window _wpfWindow;
        /// <summary>
        /// Offset computed by GetWindowOrigin on first use and reused until ResetOriginiPoint
        /// clears it.
        /// </summary>
        private Point? _originPoint;
        private readonly Rectangle _marginShadow;
        public DockWpfWindowHelper(System.Windows.Window wpfWindow, Rectangle marginShadow) {
            _wpfWindow = wpfWindow;
            _marginShadow = marginShadow;
        }

        #region IDockableWindow Member
        public IntPtr Handle {
            get {
                return new WindowInteropHelper(_wpfWindow).Handle;
            }
        }
        /// <summary>
        /// leftTop works out to the window's Left and Top in device pixels: PointToScreen adds the
        /// client origin's screen position and the cached origin subtracts it. For example, at 150%
        /// scaling, Left 100, Top 40 and ActualWidth 300 give X 150, Y 60 and Width 450. Failures
        /// are logged and rethrown.
        /// </summary>
        public Rectangle Bounds {
            get {
                try {
                    var windowSize = FromRelativeToDevice(_wpfWindow.ActualWidth, _wpfWindow.ActualHeight, _wpfWindow);
                    Point origin = GetWindowOrigin();
                    Point leftTop = PointToScreen(origin);
                    Point botRight = PointToScreen(origin + new Size(Convert.ToInt32(windowSize.X), Convert.ToInt32(windowSize.Y)));
                    // Turns the bottom-right corner into a width and height for the Rectangle
                    // constructor.
                    botRight.Offset(-leftTop.X, -leftTop.Y);
                    return new Rectangle(leftTop.X, leftTop.Y, botRight.X, botRight.Y);
                } catch (Exception e) {
                    Logger.Error("Erron on DockWpfWindow get Bounds", e);
                    throw;
                }
            }
            set {
                try {
                    // Width and height are converted back to WPF units. pos is the distance in WPF
                    // units from the current Left and Top to the target; for example, target X
                    // 1620 px at 150% with Left 1000 gives 80.
                    var windowSize = FromDeviceToRelative(value.Width, value.Height, _wpfWindow);
                    Point origin = GetWindowOrigin();
                    Point newXy = new Point(-origin.X + value.X, -origin.Y + value.Y);
                    Point pos = PointFromScreen(new Point(newXy.X, newXy.Y));
                    _wpfWindow.Left += pos.X;
                    _wpfWindow.Top += pos.Y;
                    // Negative converted sizes are skipped, so Width and Height are only ever
                    // given non-negative values.
                    if (windowSize.X >= 0) {
                        _wpfWindow.Width = windowSize.X;
                    }
                    if (windowSize.Y >= 0) {
                        _wpfWindow.Height = windowSize.Y;
                    }
                } catch (Exception e) {
                    Logger.Error("Erron on DockWpfWindow set Bounds", e);
                    throw;
                }
            }
        }
        public Size MaximumSize {
            get {
                // An unbounded MaxWidth or MaxHeight is reported as int.MaxValue, because
                // Convert.ToInt32 throws OverflowException on infinity.
                int maxWidth = double.IsPositiveInfinity(_wpfWindow.MaxWidth) ? int.MaxValue : Convert.ToInt32(_wpfWindow.MaxWidth);
                int maxHeight = double.IsPositiveInfinity(_wpfWindow.MaxHeight) ? int.MaxValue : Convert.ToInt32(_wpfWindow.MaxHeight);
                return new Size(maxWidth, maxHeight);
            }
            set {
                _wpfWindow.MaxWidth = value.Width;
                _wpfWindow.MaxHeight = value.Height;
            }
        }
        public Size MinimumSize {
            get {
                // Rounded to whole units by Convert.ToInt32, with no DPI conversion.
                return new Size(Convert.ToInt32(_wpfWindow.MinWidth), Convert.ToInt32(_wpfWindow.MinHeight));
            }
            set {
                _wpfWindow.MinWidth = value.Width;
                _wpfWindow.MinHeight = value.Height;
            }
        }
        public bool Capture {
            get {
                return _wpfWindow.IsMouseCaptured;
            }
            set {
                // Capturing routes mouse input to the window. false releases capture through
                // Mouse.Capture(null).
                Mouse.Capture(value ? _wpfWindow : null);
            }
        }

        public void Activate() {
            _wpfWindow.Activate();
        }
        public Point PointToScreen(Point pointWin) {
            try {
                // Returns the screen-pixel position of the window's client origin plus pointWin.
                return ToWinPoint(_wpfWindow.PointToScreen(new System.Windows.Point(0, 0))) + new Size(pointWin);
            } catch (Exception e) {

                Logger.Error("Erron on DockWpfWindow PointToScreen", e);
                throw;
            }
        }

        /// <summary>
        /// Must be called before reading Bounds after the window has moved; otherwise the cached
        /// origin no longer matches its position.
        /// </summary>
        public void ResetOriginiPoint() {
            _originPoint = null;
        }
        private Point GetWindowOrigin() {
            try {
                if (!_originPoint.HasValue) {
                    // The result equals the window's Left and Top in device pixels minus the
                    // client origin's screen position. For example, Left 150 px with the client
                    // area at 158 gives X -8.
                    var screen = FromRelativeToDevice(-_wpfWindow.Left, -_wpfWindow.Top, _wpfWindow);
                    var origin = PointToScreen(ToWinPoint(screen));
                    _originPoint = new Point(-origin.X, -origin.Y);
                }
                if (_originPoint != null) {
                    return (Point)_originPoint;
                }
                return new Point(0, 0);
            } catch (Exception e) {
                Logger.Error("Erron on DockWpfWindow getWindowOrigin", e);
                throw;
            }
        }

        /// <summary>
        /// Inputs are rounded to integers before the composition target's transform is applied; for
        /// example, 450 device pixels at 150% scaling become 300 units. The visual must be
        /// connected to a PresentationSource.
        /// </summary>
        private static System.Windows.Point FromDeviceToRelative(double x, double y, System.Windows.Media.Visual workingVisual) {
            Point device = new Point(Convert.ToInt32(x), Convert.ToInt32(y));

            return System.Windows.PresentationSource.FromVisual(workingVisual).CompositionTarget.TransformFromDevice.Transform(ToWpfPoint(device));
        }
        private static System.Windows.Point FromRelativeToDevice(double x, double y, System.Windows.Media.Visual workingVisual) {
            Point relative = new Point(Convert.ToInt32(x), Convert.ToInt32(y));
            return System.Windows.PresentationSource.FromVisual(workingVisual).CompositionTarget.TransformToDevice.Transform(ToWpfPoint(relative));
        }

        private Point PointFromScreen(Point pointWin) {
            return ToWinPoint(_wpfWindow.PointFromScreen(ToWpfPoint(pointWin)));
        }

        private static System.Windows.Point ToWpfPoint(Point point) {
            return new System.Windows.Point(point.X, point.Y);
        }
        /// <summary>
        /// Rounds each coordinate with Convert.ToInt32.
        /// </summary>
        public static Point ToWinPoint(System.Windows.Point point) {
            return new Point(Convert.ToInt32(point.X), Convert.ToInt32(point.Y));
        }
        #endregion
    }



    /// <summary>
    /// Options read by the DockWpfWindow constructor. DockToScreen, DockOnResize and DockOnMove
    /// default to true; the others default to false or null.
    /// </summary>
    public class DockWpfWindowParams {
        private Rectangle _marginShadow;

        private bool _dockToOther;

        private bool _isAutoExpandPanel;

        private bool _dockToScreen = true;

        private bool _dockOnResize = true;

        private bool _dockOnMove = true;

        public DockWpfWindowParams() {
        }

        public System.Windows.Window WpfWindow { get; set; }

        public Rectangle MarginShadow {
            get { return _marginShadow; }
            set { _marginShadow = value; }
        }

        public bool DockToScreen {
            get { return _dockToScreen; }
            set { _dockToScreen = value; }
        }

        public bool DockToOther {
            get { return _dockToOther; }
            set { _dockToOther = value; }
        }

        public bool DockOnResize {
            get { return _dockOnResize; }
            set { _dockOnResize = value; }
        }

        public bool DockOnMove {
            get { return _dockOnMove; }
            set { _dockOnMove = value; }
        }

        public bool IsAutoExpandPanel {
            get { return _isAutoExpandPanel; }
            set { _isAutoExpandPanel = value; }
        }

        /// <summary>
        /// 0 unless set, and passed unchanged to AutoExpandPanelAnimation, so that constructor's
        /// default of 20 does not apply.
        /// </summary>
        public double SizeEdge { get; set; }

        public System.Windows.FrameworkElement ControlExpand { get; set; }

        public System.Collections.Generic.List<System.Windows.FrameworkElement> ListMiniToolBarControls { get; set; }
    }

    /// <summary>
    /// Docks a WPF window to the edges of its screen's work area: a window moved or resized to
    /// within DockDistance pixels of an edge is snapped to it, and PlacementModePosition tells
    /// which edge (Center when none). An auto-expand panel also collapses to a strip along that
    /// edge and expands again under the mouse, unless pinned (AutoExpandPanelAnimation).
    /// </summary>
    public class DockWpfWindow : IDockExpandPanel {
        /// <summary>
        /// Snap threshold in device pixels, compared with the distance between each window edge and
        /// the matching working-area edge.
        /// </summary>
        private const int DockDistance = 20;
        private readonly DockWpfWindowParams _params;
        private readonly DockWpfWindowHelper _helper;
        private readonly AutoExpandPanelAnimation _animation;
        private PlacementMode _placementMode = PlacementMode.Center;
        private bool _isMoving;
        /// <summary>
        /// Set for the duration of Dock. Writing Bounds may raise LocationChanged and SizeChanged,
        /// which call Dock again, and this flag turns those nested calls into no-ops.
        /// </summary>
        private bool _isDocking;

        public event EventHandler PlacementModeChanged;
        public event EventHandler<PlacementMode> ChangedEventEdgeShow;

        public DockWpfWindow(DockWpfWindowParams parameters) {
            _params = parameters;
            _helper = new DockWpfWindowHelper(parameters.WpfWindow, parameters.MarginShadow);
            // Without IsAutoExpandPanel no animation exists, and IsCollapsed, IsPinned and
            // IsFocused read false.
            if (parameters.IsAutoExpandPanel) {
                _animation = new AutoExpandPanelAnimation(this, parameters.WpfWindow, parameters.ControlExpand, parameters.ListMiniToolBarControls, parameters.SizeEdge);
            }
            if (parameters.DockOnMove) {
                // Moves only dock between StartMove and EndMove, while resizes dock whenever
                // DockOnResize is set.
                parameters.WpfWindow.LocationChanged += (s, e) => { if (_isMoving) Dock(); };
            }
            if (parameters.DockOnResize) {
                parameters.WpfWindow.SizeChanged += (s, e) => Dock();
            }
        }

        public PlacementMode PlacementModePosition => _placementMode;
        public bool IsAutoExpandPanel => _params.IsAutoExpandPanel;
        public bool IsVerticalWin { get; set; }
        public bool IsCollapsed => _animation != null && _animation.IsCollapsed;

        public bool IsPinned {
            get => _animation != null && _animation.IsPinnedPanel;
            set { if (_animation != null) _animation.IsPinnedPanel = value; }
        }

        public bool IsFocused {
            get => _animation != null && _animation.IsFocused;
            set { if (_animation != null) _animation.IsFocused = value; }
        }

        public void StartMove(Point point) {
            _isMoving = true;
            // point is not read. The cached origin is cleared so the first Bounds read of the move
            // recomputes it.
            _helper.ResetOriginiPoint();
        }

        public void EndMove() {
            _isMoving = false;
            Dock();
        }

        /// <summary>
        /// Docks the window at the screen edge nearest to the point, pinned or not.
        /// </summary>
        public void StartDocking(Point point, bool isPinned) {
            // The edge comes from the window's current bounds in Dock; point is not read.
            IsPinned = isPinned;
            Dock();
        }

        public void ExitPinned() {
            IsPinned = false;
            // When the mouse is already outside, the collapse that pinning held back is requested
            // right away.
            if (!_params.WpfWindow.IsMouseOver) {
                _animation?.MouseOutPanel(_params.WpfWindow, null);
            }
        }

        public void MouseInPanel() {
            _animation?.MouseInPanel();
        }

        /// <summary>
        /// Raised by AutoExpandPanelAnimation with Absolute when an animation starts and with the
        /// docked edge when a collapse finishes.
        /// </summary>
        public void CallChangedEventEdgeShow(PlacementMode placementMode) {
            ChangedEventEdgeShow?.Invoke(this, placementMode);
        }

        private void Dock() {
            // Skipped while already docking, when docking to the screen is off, or before the
            // window is loaded, since the coordinate conversions need a presentation source.
            if (_isDocking || !_params.DockToScreen || !_params.WpfWindow.IsLoaded) {
                return;
            }
            try {
                _isDocking = true;
                _helper.ResetOriginiPoint();
                var bounds = _helper.Bounds;
                // Screen.FromRectangle picks the display that holds most of the window.
                var area = System.Windows.Forms.Screen.FromRectangle(bounds).WorkingArea;
                var mode = PlacementMode.Center;
                var docked = bounds;
                // Left is tested before right, and top before bottom. A corner keeps the
                // horizontal edge as the mode but still snaps both coordinates. For example, in a
                // 1920x1040 area, a 300-wide window at X 1610 has Right 1910, within 20 of 1920,
                // so X becomes 1620 and the mode becomes Right.
                if (Math.Abs(bounds.Left - area.Left) <= DockDistance) {
                    docked.X = area.Left;
                    mode = PlacementMode.Left;
                } else if (Math.Abs(bounds.Right - area.Right) <= DockDistance) {
                    docked.X = area.Right - bounds.Width;
                    mode = PlacementMode.Right;
                }
                if (Math.Abs(bounds.Top - area.Top) <= DockDistance) {
                    docked.Y = area.Top;
                    mode = mode == PlacementMode.Center ? PlacementMode.Top : mode;
                } else if (Math.Abs(bounds.Bottom - area.Bottom) <= DockDistance) {
                    docked.Y = area.Bottom - bounds.Height;
                    mode = mode == PlacementMode.Center ? PlacementMode.Bottom : mode;
                }
                // Bounds is written back only when a coordinate changed, so a window already on
                // the edge is not moved.
                if (docked != bounds) {
                    _helper.Bounds = docked;
                }
                if (_animation != null) {
                    // The animation receives the mode on every call, Center included, which stops
                    // auto-collapse once the window leaves an edge.
                    _animation.PlacementModePanel = mode;
                }
                if (mode != _placementMode) {
                    _placementMode = mode;
                    PlacementModeChanged?.Invoke(this, EventArgs.Empty);
                }
            } catch (Exception e) {
                // Errors, including those the helper logs and rethrows, are logged here and not
                // propagated.
                Logger.Error("DockWpfWindow.Dock", e);
            } finally {
                _isDocking = false;
            }
        }
    }
}
