using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using TorbeRo.Shared;
using TorbeRo.Shared.DynamicProxies;
using TorbeRo.Shared.WPF;
using GalroLio.Wpf.Controls;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// View model of a dialog: the window chrome (title, buttons, sizes, saved placement) that
    /// BaseDialog, DialogWindow and ModalControl show around its control, and the closing rule.
    /// A control shown in another view model's ModalControls has OwnerWindowVM set and closes
    /// through OnClosed; one shown in its own window closes that window, whose Closed event
    /// calls OnClosed. Either way Closed is raised once, with DialogResult set.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class DialogWindowVM : INotifyPropertyChanged
    {
        private const string ClsName = "DialogWindowVM";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised once when the dialog is closed, after DialogResult is set.
        /// </summary>
        public event EventHandler Closed;

        private DispatcherTimer _autoCompleteTimer;
        private bool _isClosed;

        public DialogWindowVM()
        {
            OkButtonCommand = new CustomCommand(p => CloseDialog(true));
            CancelButtonCommand = new CustomCommand(p => CloseDialog(false));
            ApplyButtonCommand = new CustomCommand(p => { });
            ExtraButtonCommand = new CustomCommand(p => { });
            MinimizeButtonCommand = new CustomCommand(p =>
            {
                if (OwnerWindow != null)
                    OwnerWindow.WindowState = WindowState.Minimized;
            });
        }

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private T Set<T>(ref T field, T value, string name)
        {
            field = value;
            OnPropertyChanged(name);
            return value;
        }

        #region Texts

        private string _title = string.Empty;
        public virtual string Title { get => _title; set => Set(ref _title, value, nameof(Title)); }

        private string _okButtonText = Properties.Resources.btnOk_Text;
        public virtual string OkButtonText { get => _okButtonText; set => Set(ref _okButtonText, value, nameof(OkButtonText)); }

        private string _cancelButtonText = Properties.Resources.btnCancel_Text;
        public virtual string CancelButtonText { get => _cancelButtonText; set => Set(ref _cancelButtonText, value, nameof(CancelButtonText)); }

        private string _applyButtonText = Properties.Resources.btnApply_Text;
        public virtual string ApplyButtonText { get => _applyButtonText; set => Set(ref _applyButtonText, value, nameof(ApplyButtonText)); }

        private string _extraButtonText = string.Empty;
        public virtual string ExtraButtonText { get => _extraButtonText; set => Set(ref _extraButtonText, value, nameof(ExtraButtonText)); }

        public virtual string DoNotShowInFutureText { get; set; }

        private bool _doNotShowInFuture;
        public bool DoNotShowInFuture { get => _doNotShowInFuture; set => Set(ref _doNotShowInFuture, value, nameof(DoNotShowInFuture)); }

        public Visibility DoNotShowInFutureVisibility => string.IsNullOrEmpty(DoNotShowInFutureText) ? Visibility.Collapsed : Visibility.Visible;

        public virtual ImageSource Icon => null;

        #endregion

        #region Visibility of the parts (the buttons a dialog needs are shown by it)

        private Visibility _bottomPanelVisibility = Visibility.Visible;
        public virtual Visibility BottomPanelVisibility { get => _bottomPanelVisibility; set => Set(ref _bottomPanelVisibility, value, nameof(BottomPanelVisibility)); }

        private Visibility _okButtonVisibility = Visibility.Collapsed;
        public virtual Visibility OkButtonVisibility { get => _okButtonVisibility; set => Set(ref _okButtonVisibility, value, nameof(OkButtonVisibility)); }

        private Visibility _cancelButtonVisibility = Visibility.Collapsed;
        public virtual Visibility CancelButtonVisibility { get => _cancelButtonVisibility; set => Set(ref _cancelButtonVisibility, value, nameof(CancelButtonVisibility)); }

        private Visibility _applyButtonVisibility = Visibility.Collapsed;
        public virtual Visibility ApplyButtonVisibility { get => _applyButtonVisibility; set => Set(ref _applyButtonVisibility, value, nameof(ApplyButtonVisibility)); }

        private Visibility _extraButtonVisibility = Visibility.Collapsed;
        public virtual Visibility ExtraButtonVisibility { get => _extraButtonVisibility; set => Set(ref _extraButtonVisibility, value, nameof(ExtraButtonVisibility)); }

        private Visibility _titleBarVisibility = Visibility.Visible;
        public virtual Visibility TitleBarVisibility { get => _titleBarVisibility; set => Set(ref _titleBarVisibility, value, nameof(TitleBarVisibility)); }

        private Visibility _logoVisibility = Visibility.Collapsed;
        public virtual Visibility LogoVisibility { get => _logoVisibility; set => Set(ref _logoVisibility, value, nameof(LogoVisibility)); }

        public virtual Visibility TopBannerVisibility => Visibility.Collapsed;
        public virtual Visibility BackButtonVisibility => Visibility.Collapsed;
        public virtual Visibility MinimizeButtonVisibility => Visibility.Collapsed;
        public virtual Visibility MaximizeButtonVisibility => Visibility.Collapsed;

        public virtual bool OkButtonIsDefault => false;
        public virtual object ExtraButtonStyle => null;
        public virtual string CancelButtonSharedSizeGroup => "DialogButtons";
        public virtual ScrollBarVisibility VerticalScrollBarVisibility => ScrollBarVisibility.Disabled;

        private Thickness _controlMargin = new Thickness(10);
        public Thickness ControlMargin { get => _controlMargin; set => Set(ref _controlMargin, value, nameof(ControlMargin)); }

        private Thickness _dialogMargin = new Thickness(10);
        public Thickness DialogMargin { get => _dialogMargin; set => Set(ref _dialogMargin, value, nameof(DialogMargin)); }

        private Thickness _modalControlBorderThickness = new Thickness(1);
        public Thickness ModalControlBorderThickness { get => _modalControlBorderThickness; set => Set(ref _modalControlBorderThickness, value, nameof(ModalControlBorderThickness)); }

        #endregion

        #region Window

        /// <summary>
        /// True when the control fills the window without the dialog's own margins and scrolling.
        /// </summary>
        public virtual bool IsFullScreen => false;
        public virtual ResizeMode ResizeMode => ResizeMode.CanResize;
        public virtual SizeToContent SizeToContent => SizeToContent.WidthAndHeight;

        private WindowStyle _windowStyle = WindowStyle.SingleBorderWindow;
        public virtual WindowStyle WindowStyle { get => _windowStyle; set => Set(ref _windowStyle, value, nameof(WindowStyle)); }

        private bool _topmost;
        public virtual bool Topmost
        {
            get => _topmost;
            set
            {
                Set(ref _topmost, value, nameof(Topmost));
                if (OwnerWindow != null && OwnerWindow.Topmost != value)
                    OwnerWindow.Topmost = value;
            }
        }

        /// <summary>
        /// True when the window's size follows its content, so placement waits for the layout.
        /// </summary>
        public bool ContentAffectsSize => SizeToContent != SizeToContent.Manual;

        public virtual int DefaultWidth => -1;
        public virtual int DefaultHeight => -1;
        public int DefaultLeft { get; set; } = -1;
        public int DefaultTop { get; set; } = -1;
        public virtual double MinWidth => 0;
        public virtual double MinHeight => 0;

        /// <summary>
        /// Monitor to center on when the window has no owner (zero: the primary one).
        /// </summary>
        public IntPtr DefaultMonitorHandle { get; set; }

        /// <summary>
        /// Name of the window's entry in RaConfig.WindowsSettings; null keeps no placement.
        /// </summary>
        public virtual string WindowConfigName => null;
        public virtual bool SaveWindowLocation => false;
        public virtual bool SaveWindowSize => false;
        public virtual bool SaveTopmost => false;
        public virtual bool SaveOrientation => false;
        public virtual bool SaveCollapsedMode => false;
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
        public bool IsCollapsed { get; set; }

        public virtual bool AllowDocking => false;

        private bool _isDocking;
        public bool IsDocking { get => _isDocking; set => Set(ref _isDocking, value, nameof(IsDocking)); }

        private Window _ownerWindow;
        /// <summary>
        /// The window that shows this view model (set when it loads). A dialog that is its own
        /// OwnerWindowVM has its BaseDialog from the dialog's creation, before it loads.
        /// </summary>
        public virtual Window OwnerWindow
        {
            get => _ownerWindow ?? (OwnerWindowVM == this ? Application.Current?.Windows.OfType<BaseDialog>().FirstOrDefault(d => d.DialogWindowVM == this) : null);
            set => Set(ref _ownerWindow, value, nameof(OwnerWindow));
        }

        /// <summary>
        /// The view model whose ModalControls shows this one; null when it has its own window.
        /// </summary>
        public DialogWindowVM OwnerWindowVM { get; set; }

        public IntPtr Handle => OwnerWindow == null ? IntPtr.Zero : new WindowInteropHelper(OwnerWindow).Handle;

        public HwndSource Source { get; set; }

        private DataErrorInfoProxy _editObject;
        /// <summary>
        /// The edited settings of an options page, validated and saved by its dialog.
        /// </summary>
        public DataErrorInfoProxy EditObject { get => _editObject; set => Set(ref _editObject, value, nameof(EditObject)); }

        /// <summary>
        /// The colour style of the window under /Themes/; null keeps the default style.
        /// </summary>
        public virtual string ColorStyleFileName => null;

        /// <summary>
        /// Merges the colour style dictionary /Themes/{fileName} into the window's resources.
        /// </summary>
        public void SetWindowColorStyle(string fileName)
        {
            if (OwnerWindow == null || string.IsNullOrEmpty(fileName))
                return;
            OwnerWindow.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/Themes/" + fileName, UriKind.Relative) });
        }

        #endregion

        #region Commands

        public ICommand OkButtonCommand { get; set; }
        public ICommand CancelButtonCommand { get; set; }
        public ICommand ApplyButtonCommand { get; set; }
        public ICommand ExtraButtonCommand { get; set; }
        public ICommand MinimizeButtonCommand { get; set; }

        public bool? DialogResult { get; set; }

        /// <summary>
        /// Sets the result and closes: through OnClosed when shown in an owner's ModalControls,
        /// else by closing the own window.
        /// </summary>
        protected void CloseDialog(bool? result)
        {
            DialogResult = result;
            if (OwnerWindowVM != null || OwnerWindow == null)
                OnClosed();
            else
                OwnerWindow.Close();
        }

        #endregion

        #region Life cycle

        /// <summary>
        /// Called by the host (BaseDialog, DialogWindow, ModalControl) when shown; a control shown
        /// again can close again.
        /// </summary>
        public virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            _isClosed = false;
            if ((OwnerWindowVM == null || OwnerWindowVM == this) && sender is DependencyObject element)
            {
                var window = element as Window ?? Window.GetWindow(element);
                if (window != null && OwnerWindow != window)
                    OwnerWindow = window;
            }

            if (AutoCompleteMs > 0)
            {
                _autoCompleteTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(AutoCompleteMs) };
                _autoCompleteTimer.Tick += (s, a) =>
                {
                    _autoCompleteTimer.Stop();
                    if (!_isClosed)
                        AutoComplete();
                };
                _autoCompleteTimer.Start();
            }
        }

        public virtual void OnContentRendered(object sender, EventArgs e)
        {
        }

        public virtual void Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Raises Closed once.
        /// </summary>
        public void OnClosed()
        {
            if (_isClosed)
                return;
            _isClosed = true;
            _autoCompleteTimer?.Stop();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Milliseconds after loading at which AutoComplete runs; zero never.
        /// </summary>
        protected virtual int AutoCompleteMs => 0;

        protected virtual void AutoComplete()
        {
            OkButtonCommand?.Execute(null);
        }

        #endregion

        #region Message boxes

        /// <summary>
        /// Builds the message box for the parameters: its view model, its control and its window,
        /// owned by parameters.OwnerWindow or else this dialog's window.
        /// </summary>
        public void PrepareMessageBox(MessageBoxParameters parameters, out MessageBoxVM dataContext, out UserControl messageBoxControl, out BaseDialog messageBoxWindow)
        {
            PrepareMessageBox(parameters, parameters.OwnerWindow ?? OwnerWindow, out dataContext, out messageBoxControl, out messageBoxWindow);
        }

        private static void PrepareMessageBox(MessageBoxParameters parameters, Window owner, out MessageBoxVM dataContext, out UserControl messageBoxControl, out BaseDialog messageBoxWindow)
        {
            dataContext = new MessageBoxVM(parameters);
            messageBoxControl = new MessageBoxControl { DataContext = dataContext };
            messageBoxWindow = new BaseDialog { UserControl = messageBoxControl, Title = dataContext.Title };
            if (owner != null && owner.IsLoaded && owner != messageBoxWindow)
                messageBoxWindow.Owner = owner;
            else
                messageBoxWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// Shows a prepared message box and returns when it is closed.
        /// </summary>
        public void ShowMessageBox(MessageBoxVM dataContext, UserControl messageBoxControl, BaseDialog messageBoxWindow)
        {
            messageBoxWindow.ShowDialog();
        }

        /// <summary>
        /// Shows a message box owned by this dialog and returns when it is closed, with the
        /// answer in parameters.MessageBoxResult.
        /// </summary>
        public MessageBoxResult ShowMessageBox(MessageBoxParameters parameters)
        {
            PrepareMessageBox(parameters, out var vm, out var control, out var window);
            ShowMessageBox(vm, control, window);
            return parameters.MessageBoxResult;
        }

        /// <summary>
        /// Shows a message box owned by the application's active window, on the UI thread.
        /// </summary>
        public static MessageBoxResult ShowMessageBoxAsDialog(MessageBoxParameters parameters)
        {
            WpfHelper.InvokeMethod(() =>
            {
                Window owner = parameters.OwnerWindow;
                if (owner == null && Application.Current != null)
                {
                    foreach (Window window in Application.Current.Windows)
                        if (window.IsActive)
                            owner = window;
                }
                PrepareMessageBox(parameters, owner, out _, out _, out var messageBoxWindow);
                messageBoxWindow.ShowDialog();
            });
            return parameters.MessageBoxResult;
        }

        #endregion
    }
}
