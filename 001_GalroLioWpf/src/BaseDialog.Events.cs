using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shell;
using System.Windows.Threading;
using TorbeRo.Shared;
using GalroLio.Common;
using GalroLio.Wpf.Shared.WPF;
using GalroLio.Wpf.Shared.WPF.Controls;
using GalroLio.Wpf.Utils;
using GalroLio.Wpf.ViewModel;
using Brush = System.Windows.Media.Brush;
using Clipboard = System.Windows.Clipboard;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation]
    public partial class BaseDialog : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged, Utils.IResizeWindowWP
    {
        const string ClsName = "BaseDialog";



        #region Resources

        /// <summary>
        /// ResourceDictionary with Images
        /// </summary>
        public static ResourceDictionary ResourceDictionary
        {
            // Loaded lazily and cached. If loading throws, the error is logged, null is returned
            // and the next call retries.
            get
            {
                try
                {
                    if (_resourceDictionary == null)
                        _resourceDictionary = new ResourceDictionary
                        {
                            Source = new Uri("/Templates/Images.xaml", UriKind.RelativeOrAbsolute),
                        };
                }
                catch (Exception x)
                {
                    Logger.Error($"{ClsName}.ResourceDictionary.Get", x);
                }
                return _resourceDictionary;
            }
        }

        /// <summary>
        /// ResourceDictionary with WindowTemplates
        /// </summary>
        public static ResourceDictionary WindowTemplatesDictionary
        {
            get
            {
                try
                {
                    if (_windowTemplatesDictionary == null)
                        _windowTemplatesDictionary = new ResourceDictionary()
                        {
                            Source = new Uri("/Templates/WindowTemplates.xaml", UriKind.RelativeOrAbsolute),
                        };
                }
                catch (Exception x)
                {
                    Logger.Error($"{ClsName}.WindowTemplatesDictionary.Get", x);
                }
                return _windowTemplatesDictionary;
            }
        }


        /// <summary>
        /// ResourceDictionary with ButtonTemplates
        /// </summary>
        public static ResourceDictionary ButtonTemplatesDictionary
        {
            get
            {
                try
                {
                    if (_buttonTemplatesDictionary == null)
                        _buttonTemplatesDictionary = new ResourceDictionary()
                        {
                            Source = new Uri("/Templates/Button.xaml", UriKind.RelativeOrAbsolute),
                        };
                }
                catch (Exception x)
                {
                    Logger.Error($"{ClsName}.ButtonTemplatesDictionary.Get", x);
                }
                return _buttonTemplatesDictionary;
            }
        }
        #endregion Resources

        #region Dependency Property

        // Using a DependencyProperty as the backing store for UserControl.  This enables animation, styling, binding, etc... 
        public static readonly DependencyProperty UserControlProperty
            = DependencyProperty.Register("UserControl",
                typeof(UserControl), typeof(BaseDialog),
                new FrameworkPropertyMetadata(new PropertyChangedCallback(AdjustControl)));

        /// <summary>
        /// The setter raises PropertyChanged in addition to the AdjustControl callback. A binding
        /// or SetValue call that writes the dependency property directly does not raise it.
        /// </summary>
        public UserControl UserControl
        {
            get { return (UserControl)GetValue(UserControlProperty); }
            set 
            {
                SetValue(UserControlProperty, value);
                OnPropertyChanged("UserControl");  // To Notify, that Value is changed
            }
        }

        // Property Changed Callback, takes over the view model of the new UserControl
        // and adjusts it to be shown inside the window
        private static void AdjustControl(DependencyObject source,
        DependencyPropertyChangedEventArgs e)
        {
            // Adopts the new control's view model only when its DataContext is a DialogWindowVM.
            // Otherwise DialogWindowVM keeps its previous value.
            try
            {
                BaseDialog baseDialog = source as BaseDialog; // Casting source object to BaseDialog
                if (baseDialog == null)
                    return;

                if (baseDialog.UserControl == null)
                    return;

                var dialogWindowVM = baseDialog.UserControl.DataContext as DialogWindowVM;
                if (dialogWindowVM == null)
                    return;
                
                // Settings of the Property to match them with window
                dialogWindowVM.TitleBarVisibility = Visibility.Collapsed;
                dialogWindowVM.ModalControlBorderThickness = new Thickness(0);

                baseDialog.DialogWindowVM = dialogWindowVM;
             
            }
            catch (Exception x)
            {
                Logger.Error($"{ClsName}.AdjustControl", x);
            }


        }
        #endregion

        #region DataContext Data
        /// <summary>
        /// DataContext of a Window
        /// </summary>
        public DialogWindowVM DialogWindowVM
        {
            get { return (DialogWindowVM)GetValue(DialogWindowVMProperty); }
            set
            {
                SetValue(DialogWindowVMProperty, value);
                OnPropertyChanged("DialogWindowVM");
            }
        }

        public static readonly DependencyProperty DialogWindowVMProperty
            = DependencyProperty.Register("DialogWindowVM",
                typeof(DialogWindowVM), typeof(BaseDialog));
        #endregion DataContext Data

        public bool IsWindowLoaded { get; private set; }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); // To Notify, that Value is changed, without using DependencyProperty
        }
        #endregion

        #region Construction
        public BaseDialog()
        {
            try
            {
                InitializeComponent();

                // The HwndSource exists only after the window handle is created, so the hook is
                // attached on Loaded and removed on Closed.
                this.Loaded += (s, e) => WireUpWndProc();
                this.Closed += (s, e) => RemoveWndProc();     
            }
            catch (Exception x)
            {
                Logger.Error($"{ClsName}.Ctor", x);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Occurs then window has been just loaded
        /// </summary>
        private void BaseDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            // With no DialogWindowVM, neither docking nor the warning timer is set up. ShowWarning
            // and HideWarning rely on that timer.
            if (DialogWindowVM == null)
                return;

            if (DialogWindowVM.AllowDocking)
            {
                // Shadow margin on left, right and bottom but not top. Example: a 10.6 px shadow
                // becomes 10, giving Rectangle(10, 0, 10, 10).
                int shadowSize = (int)this.GetShadowSize();

                _dockWindow = new Shared.WPF.DockWpfWindow(new Shared.WPF.DockWpfWindowParams()
                {
                    WpfWindow = this,
                    MarginShadow = new System.Drawing.Rectangle(shadowSize, 0, shadowSize, shadowSize),
                    DockOnResize = false
                });
            }

            InitWarningTimer();

            // To initiate Callback, which is defined in DialogWindowVM
            DialogWindowVM.OnLoaded(sender, e);

            // Loaded sucessfully
            IsWindowLoaded = true;

            var shadowBuilder = new ShadowBuilder(this);

            if (DialogWindowVM.ContentAffectsSize)
            {
                // Content-sized windows wait 150 ms so layout can settle before size and position
                // are restored. The continuation runs off the UI thread, hence
                // WpfHelper.InvokeMethod.
                Task.Delay(150).ContinueWith(t =>
                {
                    TorbeRo.Shared.WpfHelper.InvokeMethod(() => this.RestoreWindowLocation(DialogWindowVM));
                });
            }
            else
                this.RestoreWindowLocation(DialogWindowVM);
        }

        /// <summary>
        /// ContentRendered event handler
        /// </summary>
        private void BaseDialog_OnContentRendered(object sender, EventArgs e)
        {
            if (DialogWindowVM == null)
                return;

            // Initiate Callback, which is defined in DialogWindowVM
            DialogWindowVM.OnContentRendered(sender, e);
        }

        static double _scaleFactorX = 0;
        public static double ScaleFactorX
        {
            get
            {

                // Zero means not read yet, since a real factor is never below 0.1. The system DPI
                // is read once via a non-public SystemParameters property: 144 DPI gives 144 / 96
                // = 1.5.
                if (Math.Abs(_scaleFactorX) < 0.1)
                {

                    //Get the horizontal system DPI factor
                    _scaleFactorX = (int)typeof(SystemParameters).GetProperty("DpiX", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null, null) / 96.0;

                }

                return _scaleFactorX;

            }
        }

        static double _scaleFactorY = 0;
        public static double ScaleFactorY
        {
            get
            {

                // Uses the non-public "Dpi" property, not "DpiX", with the same caching rule.
                if (Math.Abs(_scaleFactorY) < 0.1)
                {

                    //Get the system DPI factor
                    _scaleFactorY = (int)typeof(SystemParameters).GetProperty("Dpi", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null, null) / 96.0;
                }

                return _scaleFactorY;

            }
        }




        /// <summary>
        /// Every 2 s the overlay toggles between the warning image with an asterisk sound and
        /// nothing. The taskbar icon therefore blinks with a 4 s period and plays a sound once per
        /// cycle.
        /// </summary>
        private void InitWarningTimer()
        {
            _dispatcherTimer = new DispatcherTimer();
            _dispatcherTimer.Tick += (sender, args) =>
                {

                    if (this.TaskbarItemInfo.Overlay == null)
                    {
                        this.TaskbarItemInfo.Overlay = Properties.Resources.warn.BitmapToImageSource();
                        System.Media.SystemSounds.Asterisk.Play();
                    }
                    else
                    {
                        this.TaskbarItemInfo.Overlay = null;
                    }
                };

            _dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
        }

        public void ShowWarning()
        {
            // Needs InitWarningTimer to have run, which happens only in Loaded with a
            // DialogWindowVM present.
            _dispatcherTimer.Start();
            this.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Indeterminate;
        }

        public void HideWarning()
        {
            _dispatcherTimer.Stop();
            this.TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
            // The timer can stop while the overlay is shown, so the overlay is cleared explicitly.
            this.TaskbarItemInfo.Overlay = null;
        }

        /// <summary>
        /// Occurs then window is closing
        /// </summary>
        private void BaseDialog_OnClosing(object sender, CancelEventArgs e)
        {
            if (DialogWindowVM == null)
                return;

            // The view model may set e.Cancel. The location is saved even when the close is
            // cancelled, but IsWindowLoaded is reset only when closing goes ahead.
            DialogWindowVM.Closing(sender, e);
            this.SaveWindowLocation(DialogWindowVM);

            if (e.Cancel == false)
            {
                IsWindowLoaded = false;
            }
        }

        /// <summary>
        /// Occurs then window is closed
        /// </summary>
        private void BaseDialog_OnClosed(object sender, EventArgs e)
        {
            _dispatcherTimer?.Stop();

            if (DialogWindowVM == null)
                return;

            DialogWindowVM.OnClosed();
        }
        
        /// <summary>
        /// Moves window, when mouse left button is pressed. 
        /// </summary>
        private void BaseDialog_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Custom dragging applies only to borderless windows. Other window styles move via the
            // system title bar.
            if (WindowStyle != System.Windows.WindowStyle.None)
                return;

            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;

            if (DialogWindowVM == null)
                return;

            try
            {
                bool isMoveOk = true;

                if (DialogWindowVM.AllowDocking)
                {
                    // The docking helper gets the press point in screen coordinates before
                    // DragMove begins.
                    _dockWindow.StartMove(PointToScreen(e.GetPosition(this)).ToWinPoint());
                }
                else
                {
                    // Without docking, a visible template title bar limits dragging to the title
                    // bar. If the title bar is missing or hidden, the whole window drags.
                    var titleBar = Template.FindName("gridTitleBar", this) as Grid;
                    if (titleBar != null)
                    {
                        if (titleBar.Visibility == Visibility.Visible)
                        {
                            isMoveOk = titleBar.IsMouseOver;
                        }
                    }
                }

                if (isMoveOk)
                {
                    // DragMove throws when the left button is no longer pressed. The catch below
                    // only logs it.
                    DragMove();
                }
            }
            catch (Exception x)
            {
                Logger.Error($"{ClsName}.BaseDialog_OnMouseDown", x);

            }

        }

        public bool IsDialog { get; set; }

        /// <summary>
        /// Hides Window.ShowDialog, so IsDialog is set only when the call is made through a
        /// BaseDialog reference.
        /// </summary>
        public new bool? ShowDialog()
        {
            IsDialog = true;
            return base.ShowDialog();
        }

        #endregion

        #region Fields
        Shared.WPF.DockWpfWindow _dockWindow;

        /// <summary>
        /// ResourceDictionary with Images
        /// </summary>
        static ResourceDictionary _resourceDictionary;

        /// <summary>
        /// ResourceDictionary with WindowTemplates
        /// </summary>
        static ResourceDictionary _windowTemplatesDictionary;

        /// <summary>
        /// ResourceDictionary with ButtonTemplates
        /// </summary>
        static ResourceDictionary _buttonTemplatesDictionary;

        DispatcherTimer _dispatcherTimer;
       
        #endregion Fields

        #region Before Resize Notification

        public event NativeWP.ResizeHandler ResizingWP;

        public bool IsHasShadow { get; set; }

        bool _isBeforeResizeShadowEnabled = true;
        public bool IsBeforeResizeShadowEnabled
        {
            get { return _isBeforeResizeShadowEnabled; }
            set { _isBeforeResizeShadowEnabled = value; }
        }


        /// <summary>
        /// Raised for every WM_WINDOWPOSCHANGING with a copy of WINDOWPOS. Changes to the copy are
        /// not written back to lParam.
        /// </summary>
        private void BeforeResizingWP(NativeWP.WINDOWPOS wp)
        {
            if (ResizingWP != null)
                ResizingWP(this, wp);
        }

        HwndSourceHook _hook;

        private void WireUpWndProc()
        {
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                _hook = new HwndSourceHook(WndProc);
                source.AddHook(_hook);
            }
        }

        private void RemoveWndProc()
        {
            var source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.RemoveHook(_hook);
            }
        }

        private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            // handled stays false and zero is returned, so default processing of every message
            // continues.
            nint result = IntPtr.Zero;

            switch (msg)
            {
                case NativeWP.WM_WINDOWPOSCHANGING:
                    {
                        NativeWP.WINDOWPOS wp = (NativeWP.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(NativeWP.WINDOWPOS));
                        this.BeforeResizingWP(wp);
                    }
                    break;
            }

            return result;
        }
        #endregion



    }
} // end of namespace GalroLio.Wpf
