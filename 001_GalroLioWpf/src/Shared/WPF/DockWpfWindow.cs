using System;
using System.Drawing;
using System.Windows.Input;
using System.Windows.Interop;


namespace GalroLio.Wpf.Shared.WPF {

    /// <summary>
    /// Bridges a WPF window to System.Drawing rectangles and points in device pixels for the
    /// docking logic.
    /// </summary>
    public class DockWpfWindowHelper {
        private readonly System.Windows.Window _wpfWindow;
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
        /// Size is converted from WPF units to device pixels, e.g. 200 units at 150% scaling give
        /// 300 pixels; both corners go through PointToScreen and the result is turned back into a
        /// width and height.
        /// </summary>
        public Rectangle Bounds {
            get {
                try {
                    var windowW = FromRelativeToDevice(_wpfWindow.ActualWidth, _wpfWindow.ActualHeight, _wpfWindow);
                    Point origin = GetWindowOrigin();
                    Point leftTop = PointToScreen(origin);
                    Point botRight = PointToScreen(origin + new Size(Convert.ToInt32(windowW.X), Convert.ToInt32(windowW.Y)));
                    botRight.Offset(-leftTop.X, -leftTop.Y);
                    return new Rectangle(leftTop.X, leftTop.Y, botRight.X, botRight.Y);
                } catch (Exception e) {
                    Logger.Error("Erron on DockWpfWindow get Bounds", e);
                    throw;
                }
            }
            set {
                try {
                    var windowW = FromDeviceToRelative(value.Width, value.Height, _wpfWindow);
                    Point origin = GetWindowOrigin();
                    // Moves the window by the difference between the requested screen position and
                    // its current client origin, computed through PointFromScreen, rather than
                    // setting Left and Top from pixels directly, which would ignore DPI scaling.
                    Point newXy = new Point(-origin.X + value.X, -origin.Y + value.Y);
                    Point pos = PointFromScreen(new Point(newXy.X, newXy.Y));
                    _wpfWindow.Left += pos.X;
                    _wpfWindow.Top += pos.Y;
                    // Negative sizes after conversion are ignored so the current size is kept.
                    if (windowW.X >= 0) {
                        _wpfWindow.Width = windowW.X;
                    }
                    if (windowW.Y >= 0) {
                        _wpfWindow.Height = windowW.Y;
                    }
                } catch (Exception e) {
                    Logger.Error("Erron on DockWpfWindow set Bounds", e);
                    throw;
                }
            }
        }
        public Size MaximumSize {
            get {
                // Infinite limits map to int.MaxValue because Convert.ToInt32 would throw on
                // infinity.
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
                // MinWidth and MinHeight are rounded to the nearest integer, with no conversion
                // from WPF units to pixels.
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
                Mouse.Capture(value ? _wpfWindow : null);
            }
        }

        public void Activate() {
            _wpfWindow.Activate();
        }
        public Point PointToScreen(Point pointWin) {
            try {
                // Offsets pointWin from the window's screen position in device pixels; this throws
                // when the window has no presentation source.
                return ToWinPoint(_wpfWindow.PointToScreen(new System.Windows.Point(0, 0))) + new Size(pointWin);
            } catch (Exception e) {

                Logger.Error("Erron on DockWpfWindow PointToScreen", e);
                throw;
            }
        }

        /// <summary>
        /// The cached origin is kept until this is called, so it must be reset after the window
        /// moves or the DPI changes, or Bounds will be off.
        /// </summary>
        public void ResetOriginiPoint() {
            _originPoint = null;
        }
        private Point GetWindowOrigin() {
            try {
                if (!_originPoint.HasValue) {
                    // Converts the negated Left and Top to pixels and offsets them from the
                    // window's screen position, giving the screen offset of the client area that
                    // Bounds subtracts.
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

        private static System.Windows.Point FromDeviceToRelative(double x, double y, System.Windows.Media.Visual workingVisual) {
            // Inputs are rounded to whole numbers before the transform, so fractional units are
            // lost.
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
        public static Point ToWinPoint(System.Windows.Point point) {
            return new Point(Convert.ToInt32(point.X), Convert.ToInt32(point.Y));
        }
        #endregion
    }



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

        public double SizeEdge { get; set; }

        public System.Windows.FrameworkElement ControlExpand { get; set; }

        public System.Collections.Generic.List<System.Windows.FrameworkElement> ListMiniToolBarControls { get; set; }
    }
}
