/*
 * Collapses a docked window's expandable control to a thin strip along its docked edge and expands
 * it again, driven by mouse enter and leave, focus and pin state. Requests go through
 * StartAutoHideMode, which builds a half-second storyboard on the control's width, height or
 * render translation, chosen by PlacementModePanel. The storyboard's Completed handler calls
 * EndAnimationExpand, which records the new IsCollapsed state, notifies the dock window and
 * replays any hide or show request that arrived mid-animation after a one-second delay. The
 * placement is set from outside (DockWpfWindow.Dock), and Center turns collapsing off.
 */
using GalroLio.Wpf.Shared.WPF.Controls;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace GalroLio.Wpf.Shared.WPF {
    public class AutoExpandPanelAnimation {
        private PlacementMode _clingingMode = PlacementMode.Center;
        /// <summary>
        /// Docked edge the panel collapses toward. Center, the default, makes StartAutoHideMode do
        /// nothing, and a resize while docked Top and expanded resets it to Center.
        /// </summary>
        private PlacementMode _placementModePanel = PlacementMode.Center;

        /// <summary>
        /// Replaced by a new Storyboard at the start of every animation. While _isExpanding is set,
        /// it is checked for being frozen or sealed before a request is deferred.
        /// </summary>
        private Storyboard _storyboard = new Storyboard();

        private bool _isValidStartAutoClose;
        /// <summary>
        /// IsFrozenControl stays true until this time. EndAnimationExpand sets it 0.3 s past the
        /// end of each animation.
        /// </summary>
        private DateTime _beforePauseAnimation = DateTime.MinValue;
        /// <summary>
        /// Set 0.3 s ahead on every mouse press in the window. MouseOutPanel ignores a mouse-leave
        /// before then while the panel is docked and not pinned.
        /// </summary>
        private DateTime _pauseClickOnPanel = DateTime.MinValue;
        private bool _isPinnedPanel;
        private bool _isFocused;
        /// <summary>
        /// Set on each mouse-leave and cleared by mouse-enter or by the start of an animation.
        /// OutWaitPanel only hides the panel if the flag is still set after its wait.
        /// </summary>
        private bool _isAfterOutPanelOnClick = true;
        private IDockExpandPanel _dockWindow;
        private Window _wpfWindow;
        private FrameworkElement _controlExpand;
        private FrameworkElement _gridTool;
        /// <summary>
        /// Pending one-second delays before a deferred close or open. While either is running,
        /// further requests made during an animation are not recorded.
        /// </summary>
        private Task _taskClose;
        private Task _taskOpen;
        /// <summary>
        /// Expanded size read from the window just before collapsing, used as the target when
        /// expanding again.
        /// </summary>
        private double _originalWidth;
        private double _originalHeight;
        private double _sizeEdge;
        /// <summary>
        /// True from the start of a storyboard until EndAnimationExpand. Requests arriving in that
        /// time are deferred rather than run.
        /// </summary>
        private bool _isExpanding;
        /// <summary>
        /// Deferred requests, set during an animation. EndAnimationExpand acts on them after one
        /// second if the state still calls for them.
        /// </summary>
        private bool _isBeginCloseAfterComplete;
        private bool _isBeginOpenAfterComplete;
        /// <summary>
        /// Single easing instance shared by every animation. Its mode is switched per request:
        /// EaseOut for collapse, EaseIn for expand.
        /// </summary>
        private EasingFunctionBase _easingFunction = new PowerEase();
        private int _indexEasing;
        private List<FrameworkElement> _listMiniToolBarControls;
        private FrameworkElement _toolBarLeft;
        private FrameworkElement _toolBarRight;
        private FrameworkElement _toolBarTop;
        private FrameworkElement _toolBarBottom;
        /// <summary>
        /// Returns before storing anything when the control is null, so no window events are
        /// subscribed. A non-null toolbar list must hold at least four entries, read in order as
        /// left, right, top and bottom. The control's named element gridTool, if found, is shown
        /// before expanding Left or Top and hidden after collapsing.
        /// </summary>
        public AutoExpandPanelAnimation(IDockExpandPanel p_dockWindow, Window wpfWindow, FrameworkElement p_ControlExpand, List<FrameworkElement> p_listMiniToolBarControls, double p_sizeEdge = 20 ) {
            if ( null == p_ControlExpand ) {
                return;
            }
            _dockWindow = p_dockWindow;
            _sizeEdge = p_sizeEdge;
            _controlExpand = p_ControlExpand;
            _listMiniToolBarControls = p_listMiniToolBarControls;
            if ( _listMiniToolBarControls != null ) {
                _toolBarLeft = _listMiniToolBarControls[ 0 ];
                _toolBarRight = _listMiniToolBarControls[ 1 ];
                _toolBarTop = _listMiniToolBarControls[ 2 ];
                _toolBarBottom = _listMiniToolBarControls[ 3 ];
            }
            // While docked Top and expanded, any window resize moves the panel to Center so it
            // stops auto-collapsing. Dock, subscribed to the same event when DockOnResize is set,
            // may assign the placement again.
            wpfWindow.SizeChanged += ( s, e ) => {

                if ( _placementModePanel == PlacementMode.Top && !IsCollapsed ) {
                    _placementModePanel = PlacementMode.Center;
                    UpdateStateShadowAndEdge( false );
                }
            };
            _wpfWindow = wpfWindow;
            // Leaving the window requests a collapse. MouseInPanel, called from outside, requests
            // the expansion.
            _wpfWindow.MouseLeave += MouseOutPanel;
            _wpfWindow.PreviewMouseDown += PreviewMouseDown;
            _gridTool = _controlExpand.FindName( "gridTool" ) as FrameworkElement;
        }

        /// <summary>
        /// True during an animation and for 0.3 s after it ends.
        /// </summary>
        public bool IsFrozenControl {
            get {
                return _isExpanding || DateTime.Now < _beforePauseAnimation;
            }
        }
        /// <summary>
        /// Only MouseInPanel assigns the field, and only to true, so this reports whether the mouse
        /// has entered the panel at least once.
        /// </summary>
        public bool IsValidStartAutoClose {
            get {
                return _isValidStartAutoClose;
            }
        }
        /// <summary>
        /// Indicates if the panel is pinned, in this case the panel will not be auto collpse
        /// </summary>
        public bool IsPinnedPanel {
            get {
                return _isPinnedPanel;
            }
            set {
                _isPinnedPanel = value;
            }
        }
        /// <summary>
        /// Indicates if the panel is focused, in the case is true the panel will not be auto collpse 
        /// (The focus is change by child controls)
        /// </summary>
        public bool IsFocused {
            get {
                return _isFocused;
            }
            // Gaining focus expands the panel and losing it collapses it, unless the window is
            // held closed.
            set {
                _isFocused = value;
                if ( KeepWindowClose ) { return; }
                StartAutoHideMode( !_isFocused );
            }
        }
        public bool KeepWindowOpen {
            get {
                // Read from the window when it is an AutoExpandPanel. For any other window both
                // properties read false and the KeepWindowClose setter has no effect.
                var autoExpandPanel = _wpfWindow as AutoExpandPanel;
                if ( null == autoExpandPanel ) {
                    return false;
                }
                return autoExpandPanel.KeepWindowOpen;
            }
        }
        public bool KeepWindowClose {
            get {
                var autoExpandPanel = _wpfWindow as AutoExpandPanel;
                if ( null == autoExpandPanel ) {
                    return false;
                }
                return autoExpandPanel.KeepWindowClose;
            }
            set {
                var autoExpandPanel = _wpfWindow as AutoExpandPanel;
                if ( null == autoExpandPanel ) {
                    return;
                }
                autoExpandPanel.KeepWindowClose = value;
            }
        }

        /// <summary>
        /// Updated only in EndAnimationExpand, so during an animation it still holds the state from
        /// before that animation began.
        /// </summary>
        public bool IsCollapsed {
            get;
            private set;
        }
        public PlacementMode ClingingMode {
            get {
                return _clingingMode;
            }
            set {
                _clingingMode = value;
            }
        }
        public PlacementMode PlacementModePanel {
            get {
                return _placementModePanel;
            }
            set {
                _placementModePanel = value;
            }
        }

        /// <summary>
        /// Returns _sizeEdge for every mode, for example 20 with the constructor's default. This is
        /// the width or height of the collapsed strip.
        /// </summary>
        public double SizeEdge( PlacementMode mode ) {
            double si = _sizeEdge;
            if ( double.IsInfinity(si) || double.IsNaN(si) ) {
                return _sizeEdge;
            }
            return si;
        }
        public void PreviewMouseDown( object sender, MouseEventArgs e ) {
            _pauseClickOnPanel = DateTime.Now.AddSeconds( 0.3 );
        }

        /// <summary>
        /// Records that the mouse has entered and cancels a pending OutWaitPanel hide, then expands
        /// the panel unless the window is held closed.
        /// </summary>
        public void MouseInPanel() {
            _isValidStartAutoClose = true;
            _isAfterOutPanelOnClick = false;
            if ( KeepWindowClose ) {

                return;
            }
            StartAutoHideMode( false );
        }
        public void MouseOutPanel( object sender, MouseEventArgs e ) {
            _isAfterOutPanelOnClick = true;
            // For a docked, unpinned panel, a leave within 0.3 s of a mouse press is ignored, and
            // so is any leave while the window is kept open. Otherwise a collapse is requested,
            // which StartAutoHideMode itself refuses when the panel is pinned or focused.
            if ( DateTime.Now < _pauseClickOnPanel && !IsPinnedPanel && _placementModePanel != PlacementMode.Center ) { return; }
            if ( !IsPinnedPanel && _placementModePanel != PlacementMode.Center && KeepWindowOpen ) {
                return;
            }
            StartAutoHideMode( true );
        }

        /// <summary>
        /// Returns true only when it starts a storyboard. hide selects collapse; otherwise it
        /// expands. Each guard below returns false: a pinned panel, a focused panel asked to hide,
        /// a target state already reached, or Center placement.
        /// </summary>
        private bool StartAutoHideMode( bool hide = false ) {
            if ( IsPinnedPanel ) { return false; }
            if ( hide && IsFocused ) { return false; }
            // IsCollapsed lags during an animation, so these state checks are skipped while one
            // runs.
            if ( !_isExpanding && hide && IsCollapsed ) { return false; }
            if ( !_isExpanding && !hide && !IsCollapsed ) { return false; }
            PlacementMode mode = _placementModePanel;
            if ( mode == PlacementMode.Center ) { return false; }
            double fromWidth;
            double toWidth;
            double durationS = 0.5;

            #region IsStoryboardValid
            // Mid-animation, the request is remembered instead of run. IsCollapsed still holds the
            // pre-animation state, so a hide during an expansion (IsCollapsed true) queues a
            // close, and a show during a collapse queues an open. A hide during a collapse, or a
            // show during an expansion, clears both.
            if ( _isExpanding ) {
                if ( null == _storyboard || _storyboard.IsFrozen || _storyboard.IsSealed ) { return false; }
                if ( _taskClose != null && !_taskClose.IsCompleted ) { return false; }
                if ( _taskOpen != null && !_taskOpen.IsCompleted ) { return false; }
                if ( hide ) {
                    _isBeginOpenAfterComplete = false;
                    _isBeginCloseAfterComplete = IsCollapsed;
                } else {
                    _isBeginOpenAfterComplete = !IsCollapsed;
                    _isBeginCloseAfterComplete = false;
                }
                return false;
            }
            #endregion
            _isBeginOpenAfterComplete = false;
            _isBeginCloseAfterComplete = false;
            _isAfterOutPanelOnClick = false;

            // Aligns the content to the docked edge and copies the pre-animation IsCollapsed onto
            // the window before anything moves.
            SetAlignmentContentExpand();

            // Listeners receive Absolute at the start of every animation. UpdateStateShadowAndEdge
            // sends the edge only once a collapse finishes.
            _dockWindow.CallChangedEventEdgeShow( PlacementMode.Absolute );
            _easingFunction.EasingMode = hide ? EasingMode.EaseOut : EasingMode.EaseIn;
            switch ( mode ) {
                case PlacementMode.Right:
                case PlacementMode.Left: {
                        _isExpanding = true;

                        // Collapsing remembers the window's current width and shrinks the control
                        // to the edge size; expanding reverses this. For example, with a 20-pixel
                        // edge, a 300-wide window goes from 300 to 20 and back to 300.
                        if ( !IsCollapsed ) {
                            _originalWidth = _wpfWindow.ActualWidth;
                            fromWidth = _originalWidth;
                            toWidth = SizeEdge( mode );
                        } else {
                            fromWidth = SizeEdge( mode );
                            toWidth = _originalWidth;
                            if ( mode == PlacementMode.Left && _gridTool != null ) {
                                _gridTool.Visibility = Visibility.Visible;
                            }
                        }

                        _storyboard = new Storyboard();
                        TimeSpan BeginTime = TimeSpan.FromSeconds( 0 );

                        DoubleAnimation da = new DoubleAnimation {
                            From = fromWidth,
                            To = toWidth,
                            Duration = TimeSpan.FromSeconds( durationS ),
                            BeginTime = BeginTime,
                            EasingFunction = _easingFunction
                        };
                        Storyboard.SetTargetProperty( da, new PropertyPath( FrameworkElement.WidthProperty ) );
                        Storyboard.SetTarget( da, _controlExpand );

                        // Left docking animates only the X offset, not the width: the storyboard's
                        // children are replaced, so the width animation is never run. The control
                        // slides right by ActualWidth minus the edge size, e.g. 300 - 20 = 280,
                        // leaving its 20 pixel left strip, the edge that expands it, in the window.
                        double leftToExpand = 0;
                        if ( mode == PlacementMode.Left ) {
                            // Starting X of the slide: the current translation, for example 280
                            // when collapsed or 0 when expanded.
                            double currentX = _controlExpand.RenderTransform.Value.OffsetX;
                            if ( !IsCollapsed ) {
                                leftToExpand = _controlExpand.ActualWidth - SizeEdge( mode );
                                // Reset before a collapse so the RenderTransform.X path targets a
                                // TranslateTransform. When expanding, the transform set by the
                                // previous Completed handler is the one animated.
                                _controlExpand.RenderTransform = new TranslateTransform( 0, 0 );
                            } else {
                                leftToExpand = 0;
                            }
                            DoubleAnimation rt = new DoubleAnimation {
                                From = currentX,
                                To = leftToExpand,
                                Duration = TimeSpan.FromSeconds( durationS ),
                                EasingFunction = _easingFunction
                            };
                            Storyboard.SetTargetProperty( rt, new PropertyPath( "RenderTransform.X" ) );
                            Storyboard.SetTarget( rt, _controlExpand );
                            _storyboard.Children = new TimelineCollection { rt };
                        } else {
                            _storyboard.Children.Add( da );
                        }

                        // IsCollapsed is still the old state here, so !IsCollapsed means this run
                        // collapsed the panel. The final offset is then fixed in a new transform,
                        // the tool grid is hidden, and EndAnimationExpand receives true.
                        _storyboard.Completed += ( p, v ) => {
                            if ( mode == PlacementMode.Left ) {
                                _controlExpand.RenderTransform = new TranslateTransform( leftToExpand, 0 );
                                if ( !IsCollapsed && _gridTool != null ) {
                                    _gridTool.Visibility = Visibility.Hidden;
                                }
                            }
                            EndAnimationExpand( !IsCollapsed );
                        };
                        _storyboard.Begin();
                        break;
                    }
                case PlacementMode.Bottom:
                case PlacementMode.Top: {
                        _isExpanding = true;

                        // Same scheme as Left and Right, using heights. Bottom animates the
                        // control's Height. Top replaces the height animation with a Y slide of
                        // ActualHeight minus the edge size, for example 200 - 20 = 180.
                        if ( !IsCollapsed ) {
                            _originalHeight = _wpfWindow.ActualHeight;
                            fromWidth = _originalHeight;
                            toWidth = SizeEdge( mode );
                        } else {
                            fromWidth = SizeEdge( mode );
                            toWidth = _originalHeight;
                            if ( mode == PlacementMode.Top && _gridTool != null ) {
                                _gridTool.Visibility = Visibility.Visible;
                            }
                        }

                        _storyboard = new Storyboard();
                        DoubleAnimation animHeight = new DoubleAnimation {
                            From = fromWidth,
                            To = toWidth,
                            Duration = TimeSpan.FromSeconds( durationS ),
                            EasingFunction = _easingFunction
                        };
                        Storyboard.SetTargetProperty( animHeight, new PropertyPath( FrameworkElement.HeightProperty ) );
                        Storyboard.SetTarget( animHeight, _controlExpand );
                        _storyboard.Children.Add( animHeight );

                        double topToExpand = 0;
                        if ( mode == PlacementMode.Top ) {
                            double currentY = _controlExpand.RenderTransform.Value.OffsetY;
                            if ( !IsCollapsed ) {
                                topToExpand = _controlExpand.ActualHeight - SizeEdge( mode );
                                _controlExpand.RenderTransform = new TranslateTransform( 0, 0 );
                            } else {
                                topToExpand = 0;
                            }
                            DoubleAnimation rt = new DoubleAnimation {
                                From = currentY,
                                To = topToExpand,
                                Duration = TimeSpan.FromSeconds( durationS ),
                                EasingFunction = _easingFunction
                            };
                            Storyboard.SetTargetProperty( rt, new PropertyPath( "RenderTransform.Y" ) );
                            Storyboard.SetTarget( rt, _controlExpand );
                            _storyboard.Children = new TimelineCollection { rt };
                        }

                        // Mirrors the Left handler on the Y axis, fixing the final Y offset before
                        // EndAnimationExpand.
                        _storyboard.Completed += ( p, v ) => {
                            if ( mode == PlacementMode.Top ) {
                                _controlExpand.RenderTransform = new TranslateTransform( 0, topToExpand );

                                if ( !IsCollapsed && _gridTool != null ) {
                                    _gridTool.Visibility = Visibility.Hidden;
                                }
                            }
                            EndAnimationExpand( !IsCollapsed );
                        };
                        _storyboard.Begin();
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Mirrors IsCollapsed onto the window, which must be an AutoExpandPanel here, and aligns
        /// the content's first child to the docked edge so it stays in the strip. isBack is true
        /// after an expansion. For Bottom it then realigns the content to the top and removes the
        /// window Top and control Height animations, so their base values apply again.
        /// </summary>
        private void SetAlignmentContentExpand( bool isBack = false ) {
            FrameworkElement orientation = GetContentExpand( _controlExpand );
            (_wpfWindow as AutoExpandPanel).IsCollapsed = IsCollapsed;
            if ( null != orientation ) {
                switch ( _placementModePanel ) {
                    case PlacementMode.Right:
                        orientation.HorizontalAlignment = HorizontalAlignment.Right;
                        break;
                    case PlacementMode.Left:
                        orientation.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                    case PlacementMode.Bottom: {
                            if ( isBack ) {
                                orientation.VerticalAlignment = VerticalAlignment.Top;
                                _wpfWindow.BeginAnimation( Window.TopProperty, null );
                                _controlExpand.BeginAnimation( FrameworkElement.HeightProperty, null );
                            } else {
                                orientation.VerticalAlignment = VerticalAlignment.Bottom;
                            }

                            break;
                        }
                    case PlacementMode.Top:
                        orientation.VerticalAlignment = VerticalAlignment.Top;
                        break;
                }
            }
        }
        /// <summary>
        /// Returns the control's first child when the control is a Panel with children and that
        /// child is a FrameworkElement. Otherwise it returns null, and no alignment is set.
        /// </summary>
        private FrameworkElement GetContentExpand( FrameworkElement p_Control ) {
            if ( p_Control is Panel scrollpanel ) {
                if ( null != scrollpanel && scrollpanel.Children.Count > 0 ) {
                    FrameworkElement orientationFramework = scrollpanel.Children[ 0 ] as FrameworkElement;
                    if ( null != orientationFramework ) {
                        return orientationFramework;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Runs from a storyboard's Completed handler on the UI thread, which
        /// TaskScheduler.FromCurrentSynchronizationContext needs. A queued close or open waits one
        /// second on a pool thread. It then rechecks on the UI thread that the flag is still set
        /// and the state still needs the change before calling StartAutoHideMode.
        /// </summary>
        private void EndAnimationExpand( bool isClosed = false ) {

            #region Start AutoHide OnEndAnimation

            _isExpanding = false;
            IsCollapsed = isClosed;
            _beforePauseAnimation = DateTime.Now.AddSeconds( 0.3 );
            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            if ( _isBeginCloseAfterComplete ) {
                if ( null == _taskClose || _taskClose.IsCompleted ) {
                    _taskClose = Task.Factory.StartNew( () => { System.Threading.Thread.Sleep( 1000 ); }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default );
                    _taskClose.ContinueWith( p => {
                        if ( _isBeginCloseAfterComplete && !IsCollapsed ) {
                            _isBeginCloseAfterComplete = false;
                            StartAutoHideMode( true );
                        }
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, taskScheduler );
                }
            }
            if ( _isBeginOpenAfterComplete ) {
                if ( null == _taskOpen || _taskOpen.IsCompleted ) {
                    _taskOpen = Task.Factory.StartNew( () => { System.Threading.Thread.Sleep( 1000 ); }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default );
                    _taskOpen.ContinueWith( p => {
                        if ( _isBeginOpenAfterComplete && IsCollapsed ) {
                            _isBeginOpenAfterComplete = false;
                            StartAutoHideMode( false );
                        }
                    }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, taskScheduler );
                }
            }
            #endregion

            // Sends the edge notification first, then sets alignment. isBack is true only after an
            // expansion.
            UpdateStateShadowAndEdge( isClosed );
            SetAlignmentContentExpand( !isClosed );

        }
        /// <summary>
        /// Three seconds after being called, collapses the panel, but only if
        /// _isAfterOutPanelOnClick is still set. A mouse-enter or the start of an animation in
        /// between clears it.
        /// </summary>
        private void OutWaitPanel() {
            var taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            var taskClose = Task.Factory.StartNew( () => { System.Threading.Thread.Sleep( 3000 ); }, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default );
            taskClose.ContinueWith( p => {
                if ( _isAfterOutPanelOnClick ) {
                    _isAfterOutPanelOnClick = false;
                    StartAutoHideMode( true );
                }
            }, System.Threading.CancellationToken.None, TaskContinuationOptions.None, taskScheduler );
        }
        /// <summary>
        /// Builds a new one-element array on every read.
        /// </summary>
        private EasingFunctionBase[] ListEasingTypes {
            get {
                return new EasingFunctionBase[ ] {
                    new PowerEase ()
                };
            }
        }
        /// <summary>
        /// Cycles _easingFunction through ListEasingTypes, wrapping back to index 0, and shows the
        /// chosen type's name in the window tooltip.
        /// </summary>
        private void TestCaseNextEasing() {
            if ( _indexEasing > ListEasingTypes.Length - 1 ) {
                _indexEasing = 0;
            }
            _easingFunction = ListEasingTypes[ _indexEasing ];
            _wpfWindow.ToolTip = "EasingFunction : " + _easingFunction.GetType().ToString();
            _indexEasing++;
        }
        /// <summary>
        /// True when sender is a Window and the WinForms cursor position lies inside the rectangle
        /// built from its Left, Top, ActualWidth and ActualHeight. False for any other sender.
        /// </summary>
        private bool IsMouseCursorInContainer( object sender ) {
            Window icon = sender as Window;
            if ( null != icon ) {
                Rect rect = new Rect( icon.Left, icon.Top, icon.ActualWidth, icon.ActualHeight );
                System.Windows.Point mouse = new System.Windows.Point( System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y );
                if ( rect.Contains( mouse ) ) {
                    return true;
                }
            }
            return false;
        }

        private void Storyboard_CurrentStateInvalidated( object sender, EventArgs e ) {

        }



        /// <summary>
        /// Tells the dock window which edge the collapsed strip sits on. Does nothing after an
        /// expansion.
        /// </summary>
        private void UpdateStateShadowAndEdge( bool isClosed ) {
            if ( isClosed ) {
                _dockWindow.CallChangedEventEdgeShow( _placementModePanel );
            }
        }
    }
}
