/*
 * Keeps a separate shadow window sized and placed around an owner window and in step with its
 * position, size, state, visibility, Topmost flag and closing. CreateShadow builds the
 * ShadowWindow, links the two windows through Owner and subscribes the owner's events. The event
 * handlers then copy the owner's geometry: the shadow sits ShadowSize to the left, level with the
 * top, and spans the width plus twice ShadowSize and the height plus ShadowSize. The handlers
 * share flags on the shadow window (IsAfterShadowShow, IsAfterShadowShowing, IsBeforeResize,
 * IsClosed) and read _wndShadow without a null check, so they depend on CreateShadow having built
 * the shadow first.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using GalroLio.Wpf.Utils;
using GalroLio.Wpf.ViewModel;
using TorbeRo.Shared;
using Action = System.Action;

namespace GalroLio.Wpf.Shared.WPF.Controls;

[Obfuscation(Exclude = true, ApplyToMembers = true)]
public class ShadowBuilder
{
    private const string ClsName = "ShadowBuilder";
    /// <summary>
    /// Worked example: an owner at Left 100, Top 200 and 800x600 gives a shadow at Left 75, Top 200
    /// and 850x625, so the shadow shows on the left, right and bottom.
    /// </summary>
    public int ShadowSize => 25;

    #region private fields

    private bool _isBeforeResizeShadow;
    private Window _wndOwner;
    private ShadowWindow _wndShadow;
    private bool _ownerTopmostProcessingInProgress;

    #endregion

    #region constructors

    public ShadowBuilder(Window wnd)
    {
        _wndOwner = wnd;
        CreateShadow(wnd);
    }

    /// <summary>
    /// This leaves _wndOwner and _wndShadow null until CreateShadow is called.
    /// </summary>
    public ShadowBuilder()
    {
    }

    #endregion

    #region public methods

    /// <summary>
    /// Returns the new shadow, or null when the window is already shadowed, when its owner cannot
    /// be set, or on any exception. _wndOwner is assigned even on those null returns.
    /// </summary>
    public Window CreateShadow(Window wnd)
    {
        try
        {
            _wndOwner = wnd;

            // An owner that is already a ShadowWindow, or IsHasShadow set on an IResizeWindowWP,
            // means a shadow exists, so none is added twice.
            if (wnd.Owner != null && wnd.Owner is ShadowWindow) return null;
            var iwnd = wnd as IResizeWindowWP;
            if (iwnd != null)
            {
                if (iwnd.IsHasShadow) return null;
                iwnd.IsHasShadow = true;
            }

            _wndShadow = new ShadowWindow(wnd, ShadowSize);
            _wndShadow.Activated += ShadowActivated;
            _wndShadow.Loaded += ShadowLoaded;
            _wndShadow.Init(wnd, ShadowSize);
            _wndShadow.Show();
            // A window with no owner gets the shadow as its owner; otherwise the shadow takes the
            // window's own owner.
            if (wnd.Owner == null)
                try
                {
                    wnd.Owner = _wndShadow;
                }
                catch (Exception)
                {
                    // If assigning Owner throws, the shadow that was just shown is closed so no
                    // orphan stays on screen.
                    _wndShadow.Close();
                    return null;
                }
            else
                _wndShadow.Owner = wnd.Owner;

            // Reading IsDialog can also set Topmost and subscribe to the view model. Activating
            // the outer owner and then the shadow raises ShadowActivated, which passes activation
            // on to the window.
            if (IsDialog)
            {
                var owner = _wndShadow.Owner;
                if (owner != null)
                {
                    owner.Activate();
                    _wndShadow.Activate();
                }
            }

            wnd.Focus();

            var wndResizeWp = wnd as IResizeWindowWP;

            if (wndResizeWp != null && _isBeforeResizeShadow && wndResizeWp.IsBeforeResizeShadowEnabled)
                wndResizeWp.ResizingWP += ResizeHandlerWP;

            wnd.LocationChanged += WindowOwnerLocationChanged;
            wnd.SizeChanged += WindowOwnerSizeChanged;
            wnd.StateChanged += WindowOwnerStateChanged;
            wnd.IsVisibleChanged += WindowOwnerVisibleChanged;
            wnd.LayoutUpdated += WindowOwnerLayoutUpdated;
            wnd.Closed += WindowOwnerClosing;
            return _wndShadow;
        }
        catch (Exception e)
        {
            Logger.Error(ClsName + "." + nameof(CreateShadow), e);
            return null;
        }
    }

    /// <summary>
    /// Returns true only for a BaseDialog whose IsDialog is set and whose DataContext is not a
    /// DialogWindowVM. Each read with a view model found subscribes ViewModelPropertyChanged again.
    /// </summary>
    private bool IsDialog
    {
        get
        {
            var res = false;
            var dialogWindowVM = _wndOwner.DataContext as DialogWindowVM;
            if (dialogWindowVM == null && _wndOwner is BaseDialog bs)
            {
                dialogWindowVM = bs.UserControl.DataContext as DialogWindowVM;
                res = bs.IsDialog;
            }

            // A dialog over a topmost owner makes both windows topmost; otherwise the shadow
            // copies the view model's Topmost.
            if (res && _wndOwner.Owner != null && _wndOwner.Owner.Topmost)
            {
                _wndOwner.Topmost = _wndShadow.Topmost = true;
            }
            else if (dialogWindowVM != null)
            {
                _wndShadow.Topmost = dialogWindowVM.Topmost;
                dialogWindowVM.PropertyChanged += ViewModelPropertyChanged;
            }

            return res;
        }
    }

    /// <summary>
    /// Setting Topmost to the opposite value and back makes the new value be applied again. If
    /// those writes raise this event again, the _ownerTopmostProcessingInProgress flag makes the
    /// nested calls return at once.
    /// </summary>
    private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName != (Window.TopmostProperty.Name)) return;

        if (sender is DialogWindowVM viewModel)
        {
            if (_ownerTopmostProcessingInProgress)
                return;

            _ownerTopmostProcessingInProgress = true;
            _wndShadow.Topmost = viewModel.Topmost;
            if (viewModel.Topmost)
            {
                viewModel.Topmost = false;
                viewModel.Topmost = true;
            }
            else
            {
                viewModel.Topmost = true;
                viewModel.Topmost = false;
            }

            _ownerTopmostProcessingInProgress = false;
        }
    }

    #endregion

    #region Event Handlers

    private void ShadowLoaded(object sender, EventArgs e)
    {
        var windowHelper = new WindowInteropHelper(sender as Window);
        // WS_EX_TOOLWINDOW and WS_EX_RTLREADING are ORed into the extended window style before it is
        // written back.
        var exStyle = (int)Helper.NativeWin.GetWindowLong(windowHelper.Handle, (int)Helper.NativeWin.GetWindowLongFields.GWL_EXSTYLE);
        exStyle |= (int)Helper.NativeWin.ExtendedWindowStyles.WS_EX_TOOLWINDOW;
        exStyle |= (int)Helper.NativeWin.ExtendedWindowStyles.WS_EX_RTLREADING;
        Helper.NativeWin.SetWindowLong(windowHelper.Handle, (int)Helper.NativeWin.GetWindowLongFields.GWL_EXSTYLE, exStyle);
        // The shadow starts collapsed; IsAfterShadowShow lets the next layout pass of the owner
        // reveal it.
        _wndShadow.Visibility = Visibility.Collapsed;
        _wndShadow.IsAfterShadowShow = true;
    }

    /// <summary>
    /// When the Topmost flags differ, both windows end up topmost: a topmost shadow lifts the
    /// owner, and otherwise the owner must be the topmost one and the shadow copies it. The owner
    /// is then activated so focus does not stay on the shadow.
    /// </summary>
    private void ShadowActivated(object sender, EventArgs e)
    {
        try
        {
            if (_wndOwner.Topmost != _wndShadow.Topmost)
            {
                if (_wndShadow.Topmost)
                    _wndOwner.Topmost = true;
                else
                    _wndShadow.Topmost = _wndOwner.Topmost;
            }

            _wndOwner.Activate();
        }
        catch (Exception err)
        {
            Logger.Error(ClsName + "." + nameof(ShadowActivated), err);
        }
    }

    private void WindowOwnerLocationChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is not Window owner || !owner.IsLoaded || !_wndShadow.IsLoaded ||
                _wndShadow.IsClosed) return;
            _wndShadow.Left = owner.Left - ShadowSize;
            _wndShadow.Top = owner.Top;
            // For IResizeWindowWP windows the size is left to WindowOwnerSizeChanged and
            // ResizeHandlerWP.
            if (_wndOwner is not IResizeWindowWP)
            {
                _wndShadow.Width = owner.ActualWidth + ShadowSize * 2;
                _wndShadow.Height = owner.ActualHeight + ShadowSize;
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ClsName + "." + nameof(WindowOwnerLocationChanged), ex);
        }
    }

    private void WindowOwnerLayoutUpdated(object sender, EventArgs e)
    {
        try
        {
            // IsAfterShadowShowing allows only one pending reveal, so repeated layout passes do
            // not queue more delayed tasks.
            if (!_wndShadow.IsAfterShadowShow || !_wndShadow.IsLoaded || _wndShadow.IsClosed ||
                _wndShadow.IsAfterShadowShowing)
                return;
            _wndShadow.IsAfterShadowShowing = true;
            _wndShadow.Visibility = Visibility.Collapsed;
            Task.Run(() =>
            {
                // After 100 ms the callback passed to WpfHelper.InvokeMethod clears the pending
                // flag and checks IsAfterShadowShow and IsClosed again, because the window may
                // have closed during the delay.
                Task.Delay(100).Wait();
                WpfHelper.InvokeMethod(() =>
                {
                    _wndShadow.IsAfterShadowShowing = false;
                    if (!_wndShadow.IsAfterShadowShow || _wndShadow.IsClosed) return;
                    _wndShadow.IsAfterShadowShow = false;

                    _wndShadow.Left = _wndOwner.Left - ShadowSize;
                    _wndShadow.Top = _wndOwner.Top;
                    _wndShadow.Visibility = Visibility.Visible;
                });
            });
        }
        catch (Exception ex)
        {
            Logger.Error(ClsName + "." + nameof(WindowOwnerLayoutUpdated), ex);
        }
    }

    private void WindowOwnerStateChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is not Window owner || !owner.IsLoaded || !_wndShadow.IsLoaded ||
                _wndShadow.IsClosed) return;
            // Minimizing collapses the shadow; Normal and Maximized copy the owner's Visibility.
            switch (owner.WindowState)
            {
                case WindowState.Normal:
                    _wndShadow.Visibility = owner.Visibility;
                    break;
                case WindowState.Minimized:
                    _wndShadow.Visibility = Visibility.Collapsed;
                    break;
                case WindowState.Maximized:
                    _wndShadow.Visibility = owner.Visibility;
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ClsName + "." + nameof(WindowOwnerStateChanged), ex);
        }
    }

    private void WindowOwnerVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            if (sender is not Window owner || !owner.IsLoaded || !_wndShadow.IsLoaded ||
                _wndShadow.IsClosed) return;

            if (owner.WindowState != WindowState.Minimized && owner.Visibility == Visibility.Visible)
            {
                // A newly visible owner does not show the shadow here; it sets IsAfterShadowShow
                // so WindowOwnerLayoutUpdated shows it after its delay.
                if (owner.Visibility != _wndShadow.Visibility)
                    _wndShadow.IsAfterShadowShow = true;
            }
            else
            {
                _wndShadow.Visibility = Visibility.Collapsed;
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ClsName + "." + nameof(WindowOwnerVisibleChanged), ex);
        }
    }

    private void WindowOwnerSizeChanged(object sender, EventArgs e)
    {
        try
        {
            if (sender is not Window owner || !owner.IsLoaded || !_wndShadow.IsLoaded ||
                _wndShadow.IsClosed) return;
            var w = owner.ActualWidth + ShadowSize * 2;
            var h = owner.ActualHeight + ShadowSize;

            // After ResizeHandlerWP has set IsBeforeResize, the shadow only grows here, because
            // shrinking was already done before the resize. Otherwise it is set to the exact size.
            // The flag is then cleared.
            if (_wndShadow.IsBeforeResize)
            {
                if (_wndShadow.Width < w)
                    _wndShadow.Width = w;

                if (_wndShadow.Height < h)
                    _wndShadow.Height = h;
            }
            else
            {
                if (_wndShadow.Width != w)
                    _wndShadow.Width = w;

                if (_wndShadow.Height != h)
                    _wndShadow.Height = h;
            }

            _wndShadow.IsBeforeResize = false;
        }
        catch (Exception ex)
        {
            Logger.Error(ClsName + "." + nameof(WindowOwnerSizeChanged), ex);
        }
    }

    /// <summary>
    /// Handles a WINDOWPOS before it takes effect. An all-zero position is ignored. A non-zero size
    /// only shrinks the shadow, and growth is left to WindowOwnerSizeChanged. A pure move shifts
    /// it.
    /// </summary>
    private void ResizeHandlerWP(object sender, NativeWP.WINDOWPOS winPos)
    {
        var owner = sender as Window;
        if (owner == null || !owner.IsLoaded || !_wndShadow.IsLoaded ||
            _wndShadow.IsClosed) return;

        if (winPos.x == 0 & winPos.y == 0 & winPos.cx == 0 & winPos.cy == 0) return;

        if (winPos.cx != 0 || winPos.cy != 0)
        {
            _wndShadow.IsBeforeResize = true;
            // Example: cx 300 with MinWidth 400 gives 400 + 50 = 450, so a wider shadow is cut to
            // 450.
            var w = winPos.cx >= owner.MinWidth ? winPos.cx : (int)owner.MinWidth;
            w = w + ShadowSize * 2;
            if (_wndShadow.Width > w) _wndShadow.Width = w;

            var h = winPos.cy >= owner.MinHeight ? winPos.cy : (int)owner.MinHeight;
            h = h + ShadowSize;
            if (_wndShadow.Height > h) _wndShadow.Height = h;
        }
        else
        {
            _wndShadow.IsBeforeLocation = true;
            if (_wndShadow.Left != winPos.x - ShadowSize) _wndShadow.Left = winPos.x - ShadowSize;
            if (_wndShadow.Top != winPos.y) _wndShadow.Top = winPos.y;
        }
    }

    /// <summary>
    /// IsClosed stops the other handlers, which all check it, from touching the closed shadow.
    /// </summary>
    private void WindowOwnerClosing(object sender, EventArgs e)
    {
        if (!_wndShadow.IsLoaded || _wndShadow.IsClosed) return;
        _wndShadow.Close();
        _wndShadow.IsClosed = true;
    }
    #endregion
}
