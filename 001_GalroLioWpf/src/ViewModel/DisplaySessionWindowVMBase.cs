using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using GalroLio.WinApi;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using System.Runtime.InteropServices;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Threading;
using GalroLio.CommonHelpers;
using GalroLio.Common;
using GalroLio.Product;


namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation]
    public abstract class DisplaySessionWindowVMBase : DialogWindowVM, IModalControls
    {
        private readonly string _clsName;
        private Rect _memoFormBounds;
        public bool Shown = false;
        private ObservableCollection<ImageVM> _images;
        private double _imageWidth;
        private double _imageHeight;
        private BitmapSizeMode _bitmapSizeMode;
        private bool _fullScreenMode = false;

        private int _backgroundColor;
        private bool _backgroundColorInitialized = false;
        private ModalControlsVM _modalControlsHelper;

        protected DisplaySessionWindowVMBase(string ownerClsName)
        {
            // Used only as the prefix of every log entry written by this class.
            _clsName = ownerClsName;
            
            FullScreenCommand = new CustomCommand(ToggleFullScreenMode);
            ImageStretchCommand = new CustomCommand(o => ImageStretchEnabled = !ImageStretchEnabled);
             
            ShowHideToolboxCommand = new CustomCommand(o => ShowToolbox = !ShowToolbox);
            ChangeBackgroundColorCommand = new CustomCommand(o => ChangeBackgroundColor());
            ResetPersonalizationCommand = new CustomCommand(o => ResetPersonalization());
        }

        #region Abstract members

        protected abstract void OnSetImage(int monitorIndex);
        protected abstract bool MonitorIndexMatches(int monitorIndex);

        #endregion

        #region DialogWindowVM overrides

        /// <summary>
        /// On failure this returns null, so the window shows without an icon instead of the binding
        /// throwing.
        /// </summary>
        public override ImageSource Icon
        {
            get
            {
                
                try
                {
                    return WpfHelper.IconToImageSource(Properties.Resources.mainicon);
                }
                catch (Exception e)
                {
                    Logger.Error(_clsName + ".Icon.Get", e);
                    return null;
                }
            }
        }
        #endregion

        public ObservableCollection<ImageVM> Images
        {
            get
            { 
                return _images;
            }
            set
            {
                _images = value;
                OnPropertyChanged("Images");
            }
        }

        /// <summary>
        /// Returns null both before the first SetImageSize creates the collection and when no image
        /// has this index.
        /// </summary>
        protected ImageVM ImageByMonitorIndex(int monitorIndex)
        {
            if (_images == null)
            {
                return null;
            }
            return _images.FirstOrDefault(item => item.MonitorIndex == monitorIndex);
        }

        /// <summary>
        /// The collection is bound to the view, so it is cleared on the UI thread.
        /// </summary>
        protected void ClearImages()
        {
            WpfHelper.InvokeMethod(() => { Images?.Clear(); });
        }

        /// <summary>
        /// Removes every image whose monitor index is not in validIndexes; an empty list removes
        /// all of them.
        /// </summary>
        protected void ClearImages(List<int> validIndexes)
        {
            // Targets are collected first and removed afterwards, because removing items while
            // enumerating the collection would throw.
            var invalidImages = new List<ImageVM>();

            foreach (var image in Images)
            {
                if (!validIndexes.Contains(image.MonitorIndex))
                {
                    invalidImages.Add(image);
                }
            }

            WpfHelper.InvokeMethod(() =>
            {
                foreach (var image in invalidImages)
                {
                    Images.Remove(image);
                }
            });
        }

        public double ImageWidth
        {
            get { 
                return _imageWidth;
            }
            set
            {
                _imageWidth = value;
                OnPropertyChanged("ImageWidth");
            }
        }

        public double ImageHeight
        {
            get { 
                return _imageHeight;
            }

            set
            {
                _imageHeight = value;
                OnPropertyChanged("ImageHeight");
            }
        }

        public BitmapSizeMode BitmapSizeMode
        {
            get { 
                return _bitmapSizeMode;
            }
            private set { _bitmapSizeMode = value; }
        }

        #region IModalControl members
        [Obfuscation(Exclude = false)]
        public IntPtr GetDisplayHandle()
        {
            return Handle;
        }

        /// <summary>
        /// Frames are dropped until OnLoaded sets Shown and after Closed clears it. They are also
        /// dropped for indexes the subclass rejects.
        /// </summary>
        [Obfuscation(Exclude = false)]
        public void SetImage(int monitorIndex, IntPtr hBitmap)
        {
            if (!Shown)
            {
                return;
            }

            if (!MonitorIndexMatches(monitorIndex))
            {
                return;
            }

            WpfHelper.InvokeMethod(() =>
            {
                var image = ImageByMonitorIndex(monitorIndex);
                // A frame only updates an image that SetImageSize has already created. Frames that
                // arrive before the first size report are discarded.
                if (image != null)
                {
                    image.SetImage(hBitmap);
                    OnSetImage(monitorIndex);
                }
            });
        }

        /// <summary>
        /// Creates the per-monitor image on first report, then recomputes the totals used for
        /// layout.
        /// </summary>
        [Obfuscation(Exclude = false)]
        public void SetImageSize(int monitorIndex, BitmapSizeMode bitmapSizeMode, System.Drawing.Size size)
        {
            if (!Shown)
            {
                return;
            }

            if (!MonitorIndexMatches(monitorIndex))
            {
                return;
            }

            WpfHelper.InvokeMethod(() =>
            {
                if (Images == null)
                {
                    Images = new ObservableCollection<ImageVM>();
                }

                var image = ImageByMonitorIndex(monitorIndex);
                if (image == null)
                {
                    image = new ImageVM(monitorIndex);
                    Images.Add(image);
                }
                image.SetImageSize(size);

                // Both dimensions are summed over all monitors. For example, 1920x1080 and
                // 1280x1024 give 3200 x 2104.
                double imageWidth = 0;
                double imageHeight = 0;
                foreach (var imageVM in _images)
                {
                    imageWidth += imageVM.ImageWidth;
                    imageHeight += imageVM.ImageHeight;
                }
                ImageWidth = imageWidth;
                ImageHeight = imageHeight;
                // No change notification is raised for this property, so bindings do not see
                // updates to it.
                BitmapSizeMode = bitmapSizeMode;
            });
        }
        #endregion

        #region Full screen mode

        public ICommand FullScreenCommand { get; protected set; }

        public bool FullScreenMode
        {
            get { return _fullScreenMode; }
            private set
            {
                _fullScreenMode = value;
                OnPropertyChanged("FullScreenMode");
            }
        }

        protected void ToggleFullScreenMode(object emptyObject)
        {
            SetFullScreenMode(!FullScreenMode);
        }

        public void SetFullScreenMode(bool newValue)
        {
            // Re-entering the current mode is a no-op. Without this, a second switch into full
            // screen would overwrite the saved normal bounds with the full-screen ones.
            if (FullScreenMode == newValue)
            {
                return;
            }

            if (newValue)
            {
                SetFullScreenMode();
            }
            else
            {
                ResetFullScreenMode();
            }
        }

        /// <summary>
        /// This also runs again from OnLocationChanged while already in full screen, to fit the
        /// window to whatever monitor it is now on.
        /// </summary>
        public void SetFullScreenMode()
        {
            try
            {
                // RestoreBounds is captured before the state change so a maximized window gets
                // back its normal size when full screen ends.
                if (!FullScreenMode)
                {
                    _memoFormBounds = OwnerWindow.RestoreBounds;
                }
                FullScreenMode = true;

                // A maximized window does not take explicit Left/Top/Width/Height, so it is made
                // Normal first.
                OwnerWindow.WindowState = WindowState.Normal;

                var monitorInfo = WinMonitors.MonitorInfoFromWindow(
                    Handle,
                    WinApiMonitors.MonitorFromPointFlags.MONITOR_DEFAULTTOPRIMARY);
                // If the monitor lookup fails, the primary monitor's geometry is used instead.
                if (monitorInfo == null)
                {
                    Logger.Error(_clsName + ".SetFullScreenMode: MonitorInfoFromWindow failed, " +
                                 $"error={Marshal.GetLastWin32Error()}");
                    var monitorsInfo = new CommonHelpers.SystemInfo.MonitorsInfo();
                    monitorInfo = monitorsInfo.PrimaryMonitorInfo();
                }

                // The screen rectangle is in physical pixels, while WPF positions use
                // device-independent units. At scale 1.25, a 2560 px wide monitor becomes 2048
                // units.
                OwnerWindow.Left = monitorInfo.ScreenRect.Left / monitorInfo.ScaleFactorX;
                OwnerWindow.Top = monitorInfo.ScreenRect.Top / monitorInfo.ScaleFactorY;
                OwnerWindow.Width = (monitorInfo.ScreenRect.Right - monitorInfo.ScreenRect.Left) / monitorInfo.ScaleFactorX;
                OwnerWindow.Height = (monitorInfo.ScreenRect.Bottom - monitorInfo.ScreenRect.Top) / monitorInfo.ScaleFactorY;
                OwnerWindow.WindowStyle = WindowStyle.None;
                OwnerWindow.ResizeMode = ResizeMode.NoResize;
                // Setting Topmost on and then off again brings the window to the front without
                // keeping it above other windows.
                OwnerWindow.Topmost = true;
                OwnerWindow.Topmost = false;
            }
            catch (Exception e)
            {
                Logger.Error(_clsName + ".SetFullScreenMode", e);
            }
        }

        /// <summary>
        /// Puts back the bounds saved on entry and the normal resizable border.
        /// </summary>
        private void ResetFullScreenMode()
        {
            try
            {
                FullScreenMode = false;

                OwnerWindow.Topmost = false;
                OwnerWindow.Left = _memoFormBounds.Left;
                OwnerWindow.Top = _memoFormBounds.Top;
                OwnerWindow.Width = _memoFormBounds.Width;
                OwnerWindow.Height = _memoFormBounds.Height;
                OwnerWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                OwnerWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
            }
            catch (Exception e)
            {
                Logger.Error(_clsName + ".ResetFullScreenMode", e);
            }
        }

        public bool ResetFullScreenModeRequired()
        {
            return false;
        }
        #endregion

        #region ImageStrech properties

        public ICommand ImageStretchCommand { get; protected set; }

        /// <summary>
        /// This setting is stored in the shared client config. It is saved only when the value
        /// actually changes, but the change notification is always raised.
        /// </summary>
        public bool ImageStretchEnabled
        {
            get { return RaConfig.Instance.ClientConfig.ImageStretchEnabled; }
            set
            {
                if (RaConfig.Instance.ClientConfig.ImageStretchEnabled != value)
                {
                    RaConfig.Instance.ClientConfig.ImageStretchEnabled = value;
                    RaConfig.Instance.Save();
                }
                OnPropertyChanged("ImageStretchEnabled");
            }
        }
        #endregion

        #region Toolbox support

        public ICommand ShowHideToolboxCommand { get; protected set; }
        
        private bool _showToolbox = true;
        /// <summary>
        /// Pinning the toolbox (true) also opens it. Unpinning leaves it open until the mouse
        /// leaves it, see AnimationToolBox.
        /// </summary>
        public bool ShowToolbox
        {
            get { 
                return _showToolbox;
            }
            set
            {
                _showToolbox = value;
                if (_showToolbox)
                {
                    OpenToolbox = true;
                }
                OnPropertyChanged("ShowToolbox");
            }
        }

        private bool _openToolbox = true;
        public bool OpenToolbox
        {
            get {return _openToolbox; }
            set
            {
                _openToolbox = value;
                OnPropertyChanged("OpenToolbox");
            }
        }

        private bool _isPinToolboxEnabled = true;
        public bool IsPinToolboxEnabled
        {
            get { return _isPinToolboxEnabled; }
            set
            {
                _isPinToolboxEnabled = value;
                OnPropertyChanged("IsPinToolboxEnabled");
            }
        }
        #endregion

        #region Background color support

        /// <summary>
        /// The colour is read lazily from the subclass's config value on first access. The setter
        /// does not persist; callers write BackgroundColorConfigValue themselves.
        /// </summary>
        public int BackgroundColor
        {
            get
            {
                if (!_backgroundColorInitialized)
                {
                    _backgroundColor = BackgroundColorConfigValue;
                    _backgroundColorInitialized = true;
                }

                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                // The view binds to BackgroundBrush, which is derived from this value, so that
                // name is the one notified.
                OnPropertyChanged("BackgroundBrush");
            }
        }
        protected abstract int BackgroundColorConfigValue { get; set; }

        public SolidColorBrush BackgroundBrush => BrushFromColor(BackgroundColor);
        
        public ICommand ChangeBackgroundColorCommand { get; protected set; }

        /// <summary>
        /// Returns true only when the user confirmed the dialog and the new colour and custom
        /// palette were saved. Cancel or an exception leaves everything unchanged.
        /// </summary>
        public bool ChangeBackgroundColor()
        {
            var outputValue = false;
            try
            {
                var newColor = BackgroundColor;
                var customColors = RaConfig.Instance.PersonalizationConfig.CustomColors;

                // CC_RGBINIT makes the dialog open with the current colour selected.
                var result = WinApiDialogs.ChooseColorDialog(OwnerWindowVM.Handle,
                    WinApiDialogs.ChooseColorFlags.CC_ANYCOLOR | WinApiDialogs.ChooseColorFlags.CC_FULLOPEN | WinApiDialogs.ChooseColorFlags.CC_RGBINIT, 
                    ref newColor, ref customColors);
                if (result)
                {
                    BackgroundColor = newColor;
                    BackgroundColorConfigValue = _backgroundColor;
                    RaConfig.Instance.PersonalizationConfig.CustomColors = customColors;
                    RaConfig.Instance.Save();
                    outputValue = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(_clsName + ".ChangeBackgroundColor", e);
            }

            return outputValue;
        }

        public ICommand ResetPersonalizationCommand { get; protected set; }

        public void ResetPersonalization()
        {
            BackgroundColor = RaPersonalizationConfig.DefaultClientAreaBackColor;
            BackgroundColorConfigValue = _backgroundColor;
            RaConfig.Instance.Save();
        }

        public SolidColorBrush DefaultBackgroundBrush => BrushFromColor(RaPersonalizationConfig.DefaultClientAreaBackColor);

        /// <summary>
        /// The int is read as ARGB, top byte alpha. For example, 0xFF2D2D30 gives A=255, R=45,
        /// G=45, B=48.
        /// </summary>
        private SolidColorBrush BrushFromColor(int colorArgb)
        {
            var color = System.Drawing.Color.FromArgb(colorArgb);
            return new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
        }
        #endregion

        /// <summary>
        /// The message hook can only be attached once the window has a handle. If there is none
        /// yet, the window is stored without a hook.
        /// </summary>
        public override Window OwnerWindow
        {
            get
            {
                return base.OwnerWindow;
            }
            set
            {
                try
                {
                    base.OwnerWindow = value;
                    if (Handle == IntPtr.Zero)
                    {
                        return;
                    }

                    Source = HwndSource.FromHwnd(Handle);
                    Source?.AddHook(WndProc);
                }
                catch (Exception e)
                {
                    Logger.Error(_clsName + ".OwnerWindow.Set", e);
                }
            }
        }
        
        /// <summary>
        /// Shown is set last, so frames and size reports are ignored until the window is attached
        /// and styled.
        /// </summary>
        protected void OnLoaded(Window senderWindow, DialogWindowVM viewModel)
        {
            try
            {
                OwnerWindow = senderWindow;
                OwnerWindowVM = viewModel;
                SetWindowColorStyle(ColorStyleFileName);
                // Pending Windows Forms messages are processed before the window is raised.
                System.Windows.Forms.Application.DoEvents();

                OwnerWindow.Topmost = true;
                OwnerWindow.Topmost = false;
                
                Shown = true;
            }
            catch (Exception e)
            {
                Logger.Error(_clsName + ".OnLoaded", e);
            }
        }

        public void OnLocationChanged()
        {
            if (_fullScreenMode)
            {
                SetFullScreenMode();
            }
        }

        /// <summary>
        /// Detaches the hook added in the OwnerWindow setter.
        /// </summary>
        protected void OnClosing()
        {
            Source?.RemoveHook(WndProc);
        }

        public void Closed(object sender, EventArgs e)
        {
            try
            {
                Shown = false;
            }
            catch (Exception ex)
            {
                Logger.Error(_clsName + ".Closed", ex);
            }
        }

        /// <summary>
        /// Checking and acting are in separate try blocks, so a failure in either one is only
        /// logged. Zero is always returned.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            var closeCommand = false;

            try
            {
                closeCommand = msg == WinApiCommon.WmSysCommand && (int)wParam == WinApiCommon.ScClose;

            }
            catch (Exception e)
            {
                Logger.Error(_clsName + ".WndProc", e);
            }
            try
            {
                if (closeCommand)
                {
                    // Marking the message handled keeps default processing from closing the
                    // window; OnSystemClose decides what happens instead.
                    handled = true;
                    OnSystemClose();
                }

            }
            catch (Exception e)
            {
                Logger.Error(_clsName + ".WndProc", e);
            }
            return IntPtr.Zero;
        }

        protected abstract void OnSystemClose();

        /// <summary>
        /// This only acts while the toolbox is unpinned. It slides the toolbox open when the mouse
        /// enters the closed strip and closed when the mouse leaves the open panel.
        /// </summary>
        public virtual void AnimationToolBox(MouseEventArgs e)
        {
            try
            {
                if (!ShowToolbox)
                {
                    var hittestToolbox = HitTestToolBox(e);

                    if ((hittestToolbox && !OpenToolbox) || (!hittestToolbox && OpenToolbox))
                    {
                        OpenToolbox = !OpenToolbox;
                        BeginAnimationToolBox(OpenToolbox);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(_clsName + ".AnimationToolbox", ex);
            }
        }

        /// <summary>
        /// Pinning is disabled while the slide runs and re-enabled when it completes.
        /// </summary>
        private void BeginAnimationToolBox(bool isOpenToolbox)
        {
            try
            {
                var sb = (Storyboard)OwnerWindow.FindResource(isOpenToolbox ? "SB_OpenToolBar" : "SB_CloseToolBar");
                var toolboxPanel = (Grid)OwnerWindow.FindName("toolbox");
                
                if (toolboxPanel != null)
                {
                    var animation = (sb.Children[0]) as DoubleAnimation;
                    Storyboard.SetTarget(animation, toolboxPanel);

                    EventHandler onCompleted = null;
                    onCompleted = ((obj, arg) =>
                    {
                        sb.Completed -= onCompleted;
                        IsPinToolboxEnabled = true;
                        // If the user pinned the toolbox while it was closing, it is slid open
                        // again.
                        if (!isOpenToolbox && ShowToolbox != isOpenToolbox)
                        {
                            BeginAnimationToolBox(true);
                        }
                    });
                    sb.Completed += onCompleted;

                    IsPinToolboxEnabled = false;
                    sb.Begin();
                }
            }
            catch(Exception e)
            {
                Logger.Error(_clsName + ".StartAnimationToolBox", e);
            }
        }

        /// <summary>
        /// The hit area starts at the strip's top-left corner in window coordinates. It uses the
        /// strip's size while closed and the full panel's size while open. If either element is
        /// missing, the result is false.
        /// </summary>
        protected virtual bool HitTestToolBox(MouseEventArgs e)
        {
            var toolBar = (Rectangle)OwnerWindow.FindName("recToolBox");
            var toolbox = (Grid)OwnerWindow.FindName("toolbox");

            if (toolBar == null || toolbox == null)
            {
                return false;
            }

            var mousePoint = e.GetPosition(OwnerWindow);
            Point toolBarOrigin = toolBar.TranslatePoint(new Point(0, 0), OwnerWindow);

            var left = toolBarOrigin.X;
            var top = toolBarOrigin.Y;
            double width;
            double height;

            if (!OpenToolbox)
            {
                width = toolBar.ActualWidth;
                height = toolBar.ActualHeight;
            }
            else
            {
                width = toolbox.ActualWidth;
                height = toolbox.ActualHeight;
            }

            var rectangle = new Rect(left, top, width, height);
            return rectangle.Contains(mousePoint);
        }


        /// <summary>
        /// Created on first access and bound to this view model.
        /// </summary>
        public ModalControlsVM ModalControls
        {
            get
            {
                if (_modalControlsHelper == null)
                {
                    _modalControlsHelper = new ModalControlsVM { DialogWindowVM = this };
                }

                return _modalControlsHelper;
            }
        }
    }
}
