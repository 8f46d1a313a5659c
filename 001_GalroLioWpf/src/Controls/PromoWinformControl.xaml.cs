using TorbeRo.Shared.Controls;
using GalroLio.CorpServices.Promo.WebServices;
using GalroLio.Common;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media.Animation;
using UserControl = System.Windows.Controls.UserControl;

namespace GalroLio.Wpf.Controls
{
    /// <summary>
    /// Логика взаимодействия для PromoWinformControl.xaml
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public partial class PromoWinformControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Configured once from either constructor. The WinForms browser sits inside the WPF grid
        /// and stays hidden behind the banner until CloseBanner.
        /// </summary>
        private const string ClsName = "PromoWinformControl";
        private readonly Window _parentWindow;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler CloseWindowChanged;
        public event EventHandler LoadedHtmlChanged;

        /// <summary>
        /// The defaults of 256 by 200 match the optional constructor arguments, so both
        /// constructors start at the same size.
        /// </summary>
        private double _browserWidth = 256;
        public double BrowserWidth
        {
            get { return _browserWidth; }
            set
            {
                _browserWidth = value;
                OnPropertyChanged("BrowserWidth");
            }
        }

        private double _browserHeight = 200;
        public double BrowserHeight
        {
            get { return _browserHeight; }
            set
            {
                _browserHeight = value;
                OnPropertyChanged("BrowserHeight");
            }
        }

        /// <summary>
        /// Starts as the "HelloPicture" resource. It switches to "GoodbayPicture" only when the
        /// banner fade-out completes.
        /// </summary>
        private object _sliderPicture = BaseDialog.ResourceDictionary["HelloPicture"];
        public object SliderPicture
        {
            get { return _sliderPicture; }
            set
            {
                _sliderPicture = value;
                OnPropertyChanged("SliderPicture");
            }
        }

        /// <summary>
        /// This is the position sent to the service. The buttons change it before the request, and
        /// GetPromo maps a negative value to the last dot.
        /// </summary>
        private int _promoNumber;
        private promoSoapClient _promoWebService;
        /// <summary>
        /// This ensures that the first DocumentCompleted triggers exactly one extra UpdatePromo.
        /// </summary>
        private bool _isFirstLoaded;

        private readonly ExtendedWebBrowser extendedWebBrowser = new ExtendedWebBrowser();

        private SelectorsControlData _selectorData;
        /// <summary>
        /// Sets the number of dots. It is also the wrap target: position -1 becomes 3 - 1 = 2.
        /// </summary>
        private readonly int _maxCountSelectors = 3;
        private bool _selectorNextIsEnabled = true;
        private bool _selectorPreIsEnabled = true;

        private readonly WindowsFormsHost hostWinform = new WindowsFormsHost();

        public PromoWinformControl()
        {
            InitializeComponent();
            LoadedPromoControl();
        }

        /// <summary>
        /// parentWindow may be null. The focus handlers then do nothing.
        /// </summary>
        public PromoWinformControl(double browserWidth = 256, double browserHeight = 200, Window parentWindow = null)
        {
            InitializeComponent();
            BrowserWidth = browserWidth;
            BrowserHeight = browserHeight;
            this._parentWindow = parentWindow;
            LoadedPromoControl();
        }

        public ExtendedWebBrowser ExtendedWebBrowser
        {
            get { return extendedWebBrowser; }

        }

        private void LoadedPromoControl()
        {
            try
            {
                // With no context menu, scroll bars or shortcuts, and script error dialogs
                // suppressed, the page behaves as a fixed panel.
                extendedWebBrowser.IsWebBrowserContextMenuEnabled = false;
                extendedWebBrowser.ScrollBarsEnabled = false;
                extendedWebBrowser.WebBrowserShortcutsEnabled = false;
                extendedWebBrowser.ScriptErrorsSuppressed = true;
                hostWinform.Child = extendedWebBrowser;

                hostWinform.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                hostWinform.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                gridPromo.Children.Add(hostWinform);

                extendedWebBrowser.DocumentCompleted += ExtendedWebBrowser_DocumentCompleted;
                extendedWebBrowser.SizeChanged += ExtendedWebBrowser_SizeChanged;
                // This hides the promo grid at once and fades the banner in.
                OpenBanner();
                UpdatePromo();
                // These callbacks mirror the selector's flags onto this control's bindable
                // properties. Previous clears Pre, Next clears Next, and a completed load restores
                // both.
                SelectorData = SelectorsControlData.CreateSelectors(
                    () => { SelectorPreIsEnabled = false; },
                    () => { SelectorNextIsEnabled = false; },
                    () =>
                    {
                        SelectorPreIsEnabled = true;
                        SelectorNextIsEnabled = true;
                    });
                // With 3 dots the selector starts at index 2, so the last dot is selected first.
                SelectorData.LoadSelectors(itemsSelector, _maxCountSelectors);
            }
            catch (Exception ex)
            {
                Logger.Error("Error on LoadedPromoControl", ex);
            }
        }

        /// <summary>
        /// The counter is decremented before the request. From 0 it becomes -1, GetPromo requests
        /// 2, and the dot wraps from the first to the last.
        /// </summary>
        private void BtnPrev_Click(object sender, RoutedEventArgs e)
        {
            GetPromo(--_promoNumber);
            SelectorData.PreviousSelector();
        }

        /// <summary>
        /// The counter is incremented before the request, and the dot wraps from the last back to
        /// the first.
        /// </summary>
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            GetPromo(++_promoNumber);
            SelectorData.NextSelector();
        }

        /// <summary>
        /// The client is created lazily on first use. If creation throws, the error is logged and
        /// null is returned, so the caller's await throws into its own catch.
        /// </summary>
        private promoSoapClient PromoWebService
        {
            get
            {
                try
                {
                    if (_promoWebService == null)
                    {
                        _promoWebService = new promoSoapClient(promoSoapClient.EndpointConfiguration.promoSoap);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("PromoWinformControl.PromoWebService", ex);
                }
                return _promoWebService;
            }
        }

        /// <summary>
        /// Fetches the default promo, with no position, off the UI thread. A null or empty response
        /// is logged and leaves the current page in place.
        /// </summary>
        public void UpdatePromo()
        {
            Task.Run(
            async () =>
            {
                const string procName = "PromoWinformControl.GetPromoLineTextV2Async";
                try
                {
                    GetPromoLineTextV2Request request = new GetPromoLineTextV2Request(RaConfigStatic.ProductAlias);
                    var response = await PromoWebService.GetPromoLineTextV2Async(request);
                    string data = response.GetPromoLineTextV2Result;
                    if (string.IsNullOrEmpty(data))
                    {
                        Logger.Error(procName + ": empty response");
                        return;
                    }
                    Dispatcher.Invoke(() => extendedWebBrowser.DocumentText = data);
                }
                catch (Exception ex)
                {
                    Logger.Error(procName, ex);
                }
            });
        }

        /// <summary>
        /// Runs off the UI thread. Service failures are logged and never reach the button handlers.
        /// </summary>
        private void GetPromo(int promoNum)
        {
            Task.Run(
            async () =>
            {
                const string procName = "PromoWinformControl.GetPromoLineTextByPositionV2Async";
                try
                {
                    // Wraps past either end: -1 becomes 2, and 3 becomes 0.
                    if (promoNum < 0)
                    {
                        promoNum = _maxCountSelectors - 1;
                    }
                    else if (promoNum >= _maxCountSelectors)
                    {
                        promoNum = 0;
                    }

                    GetPromoLineTextByPositionV2Request request = new GetPromoLineTextByPositionV2Request(RaConfigStatic.ProductAlias, promoNum);
                    var response = await PromoWebService.GetPromoLineTextByPositionV2Async(request);
                    string data = response.GetPromoLineTextByPositionV2Result;

                    // This is stored even when the response is empty, but not when the call
                    // throws. After a throw the counter keeps the value the button gave it.
                    _promoNumber = promoNum;

                    if (string.IsNullOrEmpty(data))
                    {
                        Logger.Error(procName + ": empty response");
                        return;
                    }
                    Dispatcher.Invoke(() => extendedWebBrowser.DocumentText = data);
                }
                catch (Exception ex)
                {
                    Logger.Error(procName, ex);
                }
            });
        }

        /// <summary>
        /// Acts only once a document body exists. Width is applied to the control, the browser
        /// (truncated to int) and the host only when the host differs, so repeated loads don't
        /// reassign it. Height is left unchanged.
        /// </summary>
        private void ResizeControl()
        {
            try
            {
                if (extendedWebBrowser.Document == null)
                {
                    return;
                }

                if ((extendedWebBrowser.Document.Body == null))
                {
                    return;
                }

                if (hostWinform.Width != BrowserWidth)
                {
                    Width = BrowserWidth;
                    extendedWebBrowser.Width = (int)BrowserWidth;
                    hostWinform.Width = BrowserWidth;
                }

            }
            catch (Exception ex)
            {
                Logger.Error("PromoWinformControl.ResizeControl", ex);
            }
        }

        /// <summary>
        /// Every completed page resizes the control, notifies listeners and re-enables both
        /// navigation buttons.
        /// </summary>
        private void ExtendedWebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            ResizeControl();

            LoadedHtmlChanged?.Invoke(this, EventArgs.Empty);
            SelectorData.LoadCompleted();
            // Only the first completion requests the default promo again.
            if (!_isFirstLoaded)
            {
                _isFirstLoaded = true;
                UpdatePromo();
            }
        }

        private void ExtendedWebBrowser_SizeChanged(object sender, EventArgs e)
        {
        }

        private void BtnClosePromo_Click(object sender, RoutedEventArgs e)
        {
            // The banner is restored before listeners are told to close, so a reopened control
            // starts from the banner.
            OpenBanner();
            CloseWindowChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fades the banner out. The promo grid appears when the fade completes.
        /// </summary>
        public void CloseBanner()
        {
            HiddenBanner();
        }

        /// <summary>
        /// The promo grid is hidden before the fade-in begins.
        /// </summary>
        public void OpenBanner()
        {
            gridPromo.Visibility = Visibility.Hidden;
            VisibleBanner();
        }

        private void VisibleBanner()
        {
            try
            {
                gridBanner.Visibility = Visibility.Visible;
                // The storyboard is retargeted in code to gridBanner, so its first child must be a
                // DoubleAnimation. Any failure here is logged.
                var storyBoard = FindResource("SB_OpacityVisible") as Storyboard;
                Storyboard.SetTarget(storyBoard.Children[0] as DoubleAnimation, gridBanner);
                storyBoard.Completed += (p, v) =>
                {
                };
                storyBoard.Begin();
            }
            catch (Exception ex)
            {
                Logger.Error("PromoWinformControl.VisibleBanner", ex);
            }
        }

        /// <summary>
        /// isFast shows the promo grid at once, but the fade-out still runs and its completion
        /// handler still fires.
        /// </summary>
        private void HiddenBanner(bool isFast = false)
        {
            try
            {
                if (isFast)
                {
                    gridBanner.Visibility = Visibility.Hidden;
                    gridPromo.Visibility = Visibility.Visible;
                }
                var storyBoard = FindResource("SB_OpacityHidden") as Storyboard;
                Storyboard.SetTarget(storyBoard.Children[0] as DoubleAnimation, gridBanner);
                // This handler is attached on every call to the storyboard found by FindResource.
                storyBoard.Completed += (p, v) =>
                {
                    gridPromo.Visibility = Visibility.Visible;
                    SliderPicture = BaseDialog.ResourceDictionary["GoodbayPicture"];
                };
                storyBoard.Begin();
            }
            catch (Exception ex)
            {
                Logger.Error("PromoWinformControl.HiddenBanner", ex);
            }
        }

        private void GridPromo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        public SelectorsControlData SelectorData
        {
            get { return _selectorData; }
            set
            {
                _selectorData = value;
                OnPropertyChanged("SelectorData");
            }
        }

        /// <summary>
        /// This is bound state toggled by the selector callbacks and restored when a page load
        /// completes.
        /// </summary>
        public bool SelectorNextIsEnabled
        {
            get { return _selectorNextIsEnabled; }
            set
            {
                _selectorNextIsEnabled = value;
                OnPropertyChanged("SelectorNextIsEnabled");
            }
        }

        public bool SelectorPreIsEnabled
        {
            get { return _selectorPreIsEnabled; }
            set
            {
                _selectorPreIsEnabled = value;
                OnPropertyChanged("SelectorPreIsEnabled");
            }
        }

        private void Promo_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Allow window focus (see comment in Promo_GotFocus)
            _parentWindow?.Focus();
        }

        private void Promo_GotFocus(object sender, RoutedEventArgs e)
        {
            // This eliminates annoying small focus popups on certain elements when switching
            // back to this window after focus have been previously stolen by another window.
            // (related issue about focus ring popups https://github.com/dotnet/wpf/issues/334)

            // In our case at least two scenarios exists:
            // 1. TextBox had focus then we switched to another parent window later switched back
            //    then deselected the textbox. Intermediate focus popup still remains. This code
            //    removes it.
            // 2. Previously we had textbox control selected with all default control focus visuals
            //    then this control got to onscreen to offscreen scene. Then we switch back to parent
            //    window again. OS won't allow parent window to steal focus from offscreen element.
            //    That way focus visuals of the element still remains until we click anywhere else inside
            //    this parent window which moves logical focus. This code removes those popups as well.

            _parentWindow?.Focus();
        }

        private void Promo_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Allow window focus (see comment in Promo_GotFocus)
            _parentWindow?.Focus();
        }
    }

    /// <summary>
    /// Holds the state of the position dots. The owner supplies callbacks so that it can mirror the
    /// enable flags.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class SelectorsControlData : INotifyPropertyChanged
    {
        private const string ClsName = "SelectorsControlData";
        public Action ActionDisablePre;
        public Action ActionDisableNext;
        public Action ActionVisibleNextPre;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public static SelectorsControlData CreateSelectors(Action actionDisablePre, Action actionDisableNext, Action actionVisibleNextPre)
        {
            SelectorsControlData obj = new SelectorsControlData
            {
                ActionDisablePre = actionDisablePre,
                ActionDisableNext = actionDisableNext,
                ActionVisibleNextPre = actionVisibleNextPre
            };
            return obj;
        }

        /// <summary>
        /// The value is the last valid index, not the count. Both defaults apply only until
        /// LoadSelectors overwrites them.
        /// </summary>
        private int _countSelectors = 2;
        private bool _selectorNextIsEnabled = true;
        private bool _selectorPreIsEnabled = true;
        private int _selectorIndex = 2;
        /// <summary>
        /// Static, so every instance reads whichever collection the most recent LoadSelectors call
        /// built.
        /// </summary>
        public static ObservableCollection<SelectorsImages> CollectionSelectors = new ObservableCollection<SelectorsImages>();

        private Visibility _buttonsNextVisibility = Visibility.Visible;
        public Visibility ButtonsNextVisibility
        {
            get { return _buttonsNextVisibility; }
            set
            {
                _buttonsNextVisibility = value;
                OnPropertyChanged("ButtonsNextVisibility");
            }
        }

        public bool SelectorNextIsEnabled
        {
            get { return _selectorNextIsEnabled; }
            set
            {
                _selectorNextIsEnabled = value;
                OnPropertyChanged("SelectorNextIsEnabled");
            }
        }

        public bool SelectorPreIsEnabled
        {
            get { return _selectorPreIsEnabled; }
            set
            {
                _selectorPreIsEnabled = value;
                OnPropertyChanged("SelectorPreIsEnabled");
            }
        }

        /// <summary>
        /// The setter clears every dot and then selects the given one. An out-of-range index is
        /// logged after the field is stored and all dots are cleared, which leaves no dot selected.
        /// </summary>
        public int SelectorIndex
        {
            get
            {
                return _selectorIndex;
            }
            set
            {
                try
                {
                    _selectorIndex = value;
                    foreach (var item in CollectionSelectors)
                    {
                        item.IsSelect = false;
                    }
                    CollectionSelectors[_selectorIndex].IsSelect = true;
                }
                catch (Exception ex)
                {
                    Logger.Error("SelectorsControlData.SelectorIndex.Set", ex);
                }
            }
        }

        public SelectorsControlData()
        {
        }

        /// <summary>
        /// A maxCount of 3 gives last index 2, three dots, with index 2 selected. The default of 0,
        /// or any negative value, gives no dots and hides the next buttons.
        /// </summary>
        public void LoadSelectors(System.Windows.Controls.ItemsControl controlItemsSelector, int maxCount = 0)
        {
            try
            {
                _countSelectors = maxCount - 1;
                _selectorIndex = _countSelectors;
                CollectionSelectors = new ObservableCollection<SelectorsImages>();
                for (int i = 0; i <= _countSelectors; i++)
                {
                    if (i == _countSelectors)
                    {
                        CollectionSelectors.Add(new SelectorsImages { IsSelect = true });
                        continue;
                    }
                    CollectionSelectors.Add(new SelectorsImages());
                }
                if (CollectionSelectors.Count == 0)
                {
                    ButtonsNextVisibility = Visibility.Hidden;
                }
                controlItemsSelector.ItemsSource = CollectionSelectors;
            }
            catch (Exception ex)
            {
                Logger.Error("SelectorsControlData.LoadSelectors", ex);
            }
        }


        /// <summary>
        /// Wraps forward. At the last index, subtracting _countSelectors gives 0, so with 2 the
        /// sequence is 0, 1, 2, 0.
        /// </summary>
        public void NextSelector()
        {
            try
            {
                SelectorNextIsEnabled = false;
                ActionDisableNext?.Invoke();
                if (SelectorIndex < _countSelectors)
                {
                    SelectorIndex += 1;
                }
                else
                {
                    SelectorIndex -= _countSelectors;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("SelectorsControlData.NextSelector", ex);
            }
        }

        /// <summary>
        /// Wraps backward. At 0, adding _countSelectors gives the last index, so 0 becomes 2.
        /// </summary>
        public void PreviousSelector()
        {
            try
            {
                SelectorPreIsEnabled = false;
                ActionDisablePre?.Invoke();
                if (SelectorIndex > 0)
                {
                    SelectorIndex -= 1;
                }
                else
                {
                    SelectorIndex += _countSelectors;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("SelectorsControlData.PreviousSelector", ex);
            }

        }

        /// <summary>
        /// Called after each page load. It re-enables both directions here and in the owner.
        /// </summary>
        public void LoadCompleted()
        {
            try
            {
                SelectorPreIsEnabled = true;
                SelectorNextIsEnabled = true;
                ActionVisibleNextPre?.Invoke();
            }
            catch (Exception ex)
            {
                Logger.Error("SelectorsControlData.LoadCompleted", ex);
            }
        }
    }

    /// <summary>
    /// Represents one dot. After SelectorIndex is set within range, exactly one item has IsSelect
    /// true.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class SelectorsImages : INotifyPropertyChanged
    {
        private bool _isSelect;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                _isSelect = value;
                OnPropertyChanged("IsSelect");
            }
        }
    }
}
