using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TorbeRo.Shared.WPF.Controls;
using TorbeRo.Shared;
using GalroLio.Wpf.Shared.WPF;
using GalroLio.Wpf.ViewModel;
using Timer = System.Windows.Threading.DispatcherTimer;

namespace GalroLio.Wpf
{
  /// <summary>
  /// A WPF window to host [DialogWindow] in PP and CL
  /// </summary>
  [System.Reflection.Obfuscation]
  public partial class DialogWindow : INotifyPropertyChanged
  {
    private const string ClsName = "DialogWindow";
    private DockWpfWindow _dockWindow;
    private BackgroundWorker _taskbarItemWorker;
    private Timer _dispatcherTimer;
    private WindowPromo _wndPromo;
    private Wpf.Controls.PromoWinformControl _promoControl;
    private bool _isLoadedHtml;

    public event PropertyChangedEventHandler PropertyChanged;

    public UserControl UserControl
    {
      get { return (UserControl)GetValue(UserControlProperty); }
      set
      {
        SetValue(UserControlProperty, value);
        OnPropertyChanged("UserControl");
      }
    }

    public static readonly DependencyProperty UserControlProperty =
      DependencyProperty.Register(nameof(UserControl), typeof(UserControl), typeof(DialogWindow),
        new FrameworkPropertyMetadata(AdjustControl));

    /// <summary>
    /// Registered for both properties. It copies the UserControl's DataContext into DialogWindowVM.
    /// Setting the same instance again raises no further change, so the callback does not loop. A
    /// DataContext of another type leaves the previous view model in place.
    /// </summary>
    private static void AdjustControl(DependencyObject source, DependencyPropertyChangedEventArgs e)
    {
      try
      {
        var dialogWindow = source as DialogWindow;
        if (dialogWindow == null)
          return;
        if (dialogWindow.UserControl == null)
          return;
        var newDataContext = dialogWindow.UserControl.DataContext as DialogWindowVM;
        if (newDataContext == null)
          return;
        dialogWindow.DialogWindowVM = newDataContext;
      }
      catch (Exception ex)
      {
        Logger.Error($"{ClsName}.AdjustControl", ex);
      }
    }

    public DialogWindowVM DialogWindowVM
    {
      get { return (DialogWindowVM)GetValue(DialogWindowVMProperty); }
      set
      {
        SetValue(DialogWindowVMProperty, value);
        OnPropertyChanged("DialogWindowVM");
      }
    }

    public static readonly DependencyProperty DialogWindowVMProperty =
      DependencyProperty.Register(nameof(DialogWindowVM), typeof(DialogWindowVM), typeof(DialogWindow),
        new FrameworkPropertyMetadata(AdjustControl));

    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    [System.Xml.Serialization.XmlIgnore]
    public bool IsLoadCompleted { get; private set; }

    [System.Xml.Serialization.XmlIgnore]
    public bool IsCloseRequested { get; private set; }

    public DialogWindow()
    {
      try
      {
        InitializeComponent();
      }
      catch (Exception ex)
      {
        Logger.Error($"{ClsName}.Ctor", ex);
      }
    }

    private void InitTaskbarItemWorker()
    {
      _taskbarItemWorker = new BackgroundWorker();
      _taskbarItemWorker.DoWork += (sender, args) =>
      {
        // Eleven reports, 0 to 100 in steps of 10, map to ProgressValue 0.0 to 1.0. The overlay is
        // set from 60 upward.
        for (var i = 0; i <= 100; i += 10)
        {
          ((BackgroundWorker)sender).ReportProgress(i);
        }
      };
      _taskbarItemWorker.ProgressChanged += (sender, args) =>
      {
        TaskbarItemInfo.ProgressValue = args.ProgressPercentage / 100.0;
        if (args.ProgressPercentage > 50)
          TaskbarItemInfo.Overlay = WpfHelper.BitmapToImageSource(Properties.Resources.warn);
      };
      _taskbarItemWorker.RunWorkerCompleted += (sender, args) =>
      {
        TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
      };
      // This must be true before RunWorkerAsync, or ReportProgress throws.
      _taskbarItemWorker.WorkerReportsProgress = true;
      TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
      _taskbarItemWorker.RunWorkerAsync();
    }

    private void InitWarningTimer()
    {
      _dispatcherTimer = new Timer();
      // The overlay toggles every 2 seconds, so the sound plays every 4 seconds, only when the
      // overlay appears.
      _dispatcherTimer.Tick += (sender, args) =>
      {
        if (TaskbarItemInfo.Overlay == null)
        {
          TaskbarItemInfo.Overlay = WpfHelper.BitmapToImageSource(Properties.Resources.warn);
          System.Media.SystemSounds.Asterisk.Play();
        }
        else
        {
          TaskbarItemInfo.Overlay = null;
        }
      };
      _dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
    }

    public void ShowWarning()
    {
      _dispatcherTimer.Start();
      TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
    }

    public void HideWarning()
    {
      _dispatcherTimer.Stop();
      TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
      // A tick may have left the overlay on.
      TaskbarItemInfo.Overlay = null;
    }

    private void DialogWindow_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // visual tree ready
        DialogWindowVM.OnLoaded(sender, e);

        var window = Window.GetWindow(this);
        if (window == null)
          return;

        // The shadow margin covers the left, right and bottom sides; the top gets none.
        var shadowSize = (int)WpfHelper.GetShadowSize(window);
        var wpfParams = new DockWpfWindowParams()
        {
          WpfWindow = this,
          MarginShadow = new Rectangle(shadowSize, 0, shadowSize, shadowSize)
        };
        _dockWindow = new DockWpfWindow(wpfParams);
        // The timer exists only after Loaded, so calling ShowWarning or HideWarning earlier
        // throws.
        InitWarningTimer();
        InitPromoWindow();
        // check if window should be restored
        this.RestoreWindowLocation(DialogWindowVM);

        IsLoadCompleted = true;
      }
      catch (Exception fetalEx)
      {
        Logger.Error($"{ClsName}.Loaded", fetalEx);
      }
    }


    private void DialogWindow_Closing(object sender, CancelEventArgs e)
    {
      try
      {
        // Set first so promo handlers fired during closing return early.
        IsCloseRequested = true;
        DialogWindowVM.Closing(sender, e);
        if (!e.Cancel)
          _dispatcherTimer?.Stop();

        this.SaveWindowLocation(DialogWindowVM);
      }
      catch (Exception fetalEx)
      {
        Logger.Error($"{ClsName}.Closing", fetalEx);
      }
    }

    private void DialogWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
      // content is resizable, do not start move for it, allow standard resize logic
      if (WindowStyle != System.Windows.WindowStyle.None)
        return;

      if (e.ChangedButton == MouseButton.Left)
      {
        try
        {
          // StartMove gets the start point before DragMove, which does not return until the mouse
          // button is released.
          _dockWindow.StartMove(DockWpfWindowHelper.ToWinPoint(PointToScreen(e.GetPosition(this))));
          DragMove();
        }
        catch (Exception ex)
        {
          Logger.Error($"{ClsName}.OnMouseDown", ex);
        }
      }
    }


    private void InitPromoWindow()
    {
      try
      {
        if (!PromoEnabled)
          return;

        // InitPromoWindow is called from every promo handler, so the handlers are subscribed only
        // once. They are hooked before the readiness checks so a later state change can retry
        // creation.
        if (!_promoEventsHooked)
        {
          _promoEventsHooked = true;
          LocationChanged += OnLocationChangedProcessPromo;
          Closed += DialogWindow_Closed;
          IsVisibleChanged += DialogWindow_IsVisibleChanged;
          StateChanged += DialogWindow_StateChanged;
        }

        // The promo is created only for a loaded, open, visible, non-minimized dialog that has a
        // height.
        if (!IsLoaded || IsCloseRequested || (int)ActualHeight == 0 || Visibility == Visibility.Hidden ||
         Visibility == Visibility.Collapsed || WindowState == WindowState.Minimized)
          return;

        if (_wndPromo == null)
        {
          _wndPromo = new WindowPromo
          {
            ParentWindow = this,
            WindowStyle = WindowStyle.None,
            ShowInTaskbar = false,
            BorderThickness = new Thickness(0),
            ResizeMode = ResizeMode.NoResize,
            SizeToContent = SizeToContent.WidthAndHeight,
            Focusable = false
          };

          // The control starts at zero width. The open and close storyboards retarget their first
          // DoubleAnimation to this control.
          _promoControl = new Wpf.Controls.PromoWinformControl(256, 200, this)
          {
            Width = 0
          };

          _wndPromo.Content = _promoControl;

          _promoControl.CloseWindowChanged += (sender, args) =>
          {
            try
            {
              var sbc = this.FindResource("SB_PromoClose") as System.Windows.Media.Animation.Storyboard;
              if (sbc == null || sbc.Children.Count == 0)
                return;

              var dac = sbc.Children[0] as System.Windows.Media.Animation.DoubleAnimation;
              if (dac == null)
                return;

              System.Windows.Media.Animation.Storyboard.SetTarget(dac, _promoControl);
              sbc.Completed += (a, e) =>
              {
                _wndPromo.Visibility = Visibility.Collapsed;
                // The "Close" tag makes CheckPromoState return false, so later location, state and
                // visibility changes stop touching the promo.
                _wndPromo.Tag = "Close";
              };

              sbc.Begin();
              // Cleared so a later LoadedHtmlChanged can show the promo again.
              _isLoadedHtml = false;
            }
            catch (Exception ex)
            {
              Logger.Error($"{ClsName}.CloseWindowChanged", ex);
            }
          };

          _promoControl.LoadedHtmlChanged += (s, a) =>
          {
            WpfHelper.InvokeMethod(() => {
              try
              {
                // _isLoadedHtml lets only the first HTML load show and animate the promo until the
                // close animation resets it.
                if (!IsLoaded || IsCloseRequested || _isLoadedHtml)
                  return;
                _wndPromo.Owner = this;
                // Shown collapsed so it can be positioned first; IsVisibleChanged then gives it
                // the dialog's visibility.
                _wndPromo.Visibility = Visibility.Collapsed;
                _wndPromo.Show();
                

                // if you want to open promo window immediately after user expand parent dialog
                if ((int)ActualHeight != 0)
                {
                  DialogWindow_IsVisibleChanged(this, default(DependencyPropertyChangedEventArgs));
                  OnLocationChangedProcessPromo(this, EventArgs.Empty);
                }
                else
                {
                  SetPromoLocationAndSize();
                }

                var sb = this.FindResource("SB_PromoOpen") as System.Windows.Media.Animation.Storyboard;
                if (sb == null || sb.Children.Count == 0)
                  return;
                var da = sb.Children[0] as System.Windows.Media.Animation.DoubleAnimation;
                if (da == null)
                  return;
                System.Windows.Media.Animation.Storyboard.SetTarget(da, _promoControl);
                sb.Completed += (p, v) =>
                {
                  if ((int)ActualHeight != 0)
                  {
                    DialogWindow_IsVisibleChanged(this, default(DependencyPropertyChangedEventArgs));
                    OnLocationChangedProcessPromo(this, EventArgs.Empty);
                  }
                  else
                  {
                    SetPromoLocationAndSize();
                    DialogWindow_IsVisibleChanged(this, default(DependencyPropertyChangedEventArgs));
                  }

                  _promoControl.CloseBanner();
                  // Calls SetInitialFocus only when the hosted content has such a method.
                  this.contentControl.Content.GetType().GetMethod("SetInitialFocus")?.Invoke(this.contentControl.Content,
                    null);
                };
                sb.Begin();
              }
              catch (Exception ex)
              {
                Logger.Error($"{ClsName}.LoadedHtmlChanged", ex);
              }

              // Reached after success or after a caught exception, but not after the early returns
              // inside the try, which leave the lambda.
              _isLoadedHtml = true;
            },false);
          };
        }
      }
      catch (Exception ex)
      {
        Logger.Error($"{ClsName}.PromoWinLoaded", ex);
      }
    }

    private bool _promoEventsHooked;

    private void SetPromoLocationAndSize()
    {
      if (Double.IsNaN(ActualWidth) || (int)ActualWidth == 0)
        return;

      double offset = 0;
      Grid grid = this.Template.FindName("gridContent", this) as Grid;
      if (grid != null)
      {
        offset = grid.Margin.Left;
      }
      // The promo window sits just past the dialog's right edge, pulled left by the grid's left
      // margin. For example, Left 100, ActualWidth 400 and margin 10 give 100 + 1 + 400 - 10 =
      // 491.
      _wndPromo.Left = Left + 1 + ActualWidth - offset;
      _wndPromo.Top = Top;
      
      if ((int)ActualHeight != 0)
        _promoControl.Height = ActualHeight - offset;
      else
      {
        // With zero height the promo is parked off-screen to the left. For example, a width of 400
        // gives Left -800.
        _wndPromo.Left = ActualWidth * -2;
        _wndPromo.Top = 0;
      }
    }

    public void DialogWindow_Closed(object sender, EventArgs e)
    {
      try
      {
        if (_wndPromo == null)
          return;
        // Tagged before closing so handlers fired by the close ignore the promo.
        _wndPromo.Tag = "Close";
        _wndPromo.Close();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Minimizing hides the promo; Normal and Maximized re-sync its position and visibility.
    /// </summary>
    public void DialogWindow_StateChanged(object sender, EventArgs e)
    {
      InitPromoWindow();
      if (!CheckPromoState())
        return;

      switch (WindowState)
      {
        case WindowState.Maximized:
          DialogWindow_IsVisibleChanged(this, default(DependencyPropertyChangedEventArgs));
          break;
        case WindowState.Minimized:
          _wndPromo.Visibility = Visibility.Collapsed;
          break;
        case WindowState.Normal:
          DialogWindow_IsVisibleChanged(this, default(DependencyPropertyChangedEventArgs));
          break;
      }
    }

    public void OnLocationChangedProcessPromo(object sender, EventArgs e)
    {
      try
      {
        InitPromoWindow();

        // nothting to proces if parent window not loaded yet
        if (!IsLoaded)
          return;
        if (!CheckPromoState())
          return;

        SetPromoLocationAndSize();
      }
      catch (Exception fetalEx)
      {
        Logger.Error($"{ClsName}.OnLocationChangedProcessPromo", fetalEx);
      }
    }

    public void DialogWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      try
      {
        InitPromoWindow();
        if (!CheckPromoState())
          return;

        SetPromoLocationAndSize();

        if (IsLoaded)
          _wndPromo.Visibility = WindowState == WindowState.Minimized ? Visibility.Collapsed : Visibility;
        else
          _wndPromo.Visibility = Visibility.Collapsed;
      }
      catch (Exception ex)
      {
        Logger.Error($"{ClsName}.IsVisibleChanged", ex);
      }
    }

    private bool CheckPromoState()
    {
      if (_wndPromo == null)
        return false;
      if (!_wndPromo.IsLoaded)
        return false;
      if (_promoEnabled == false)
        return false;
      if (_wndPromo.Tag != null && _wndPromo.Tag.ToString() == "Close")
        return false;
      return true;
    }

    private void DialogWindow_OnLocationChanged(object sender, EventArgs e)
    {

      // reset tooltip on location changed to avoid strange behavior
      if (this.UserControl is Controls.IToolTipSupported toolTipControl)
      {
        toolTipControl.ClearCastToolTip();
      }
    }

    private bool _promoEnabled;

    public bool PromoEnabled
    {
      get { return _promoEnabled; }
      set
      {
        // Disabling only hides the promo; the window and handlers stay. CheckPromoState then
        // returns false.
        if (_promoEnabled == value)
          return;

        _promoEnabled = value;
        if (_promoEnabled)
          InitPromoWindow();
        else if (_wndPromo != null)
          _wndPromo.Visibility = Visibility.Collapsed;
      }
    }
  }
}
