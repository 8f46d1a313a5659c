using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalroLio.CommonHelpers.WinApi;
using GalroLio.Common;
using GalroLio.Server;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// What a session shows: the entire screen (one of the monitors) or one application's window.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class SelectApplicationControlVM : DialogWindowVM
    {
        private bool _shareEntireScreen = true;
        private MonitorParameters _selectedMonitor;
        private WindowInfoItem _selectedWindow;
        private ObservableCollection<MonitorParameters> _monitors = new ObservableCollection<MonitorParameters>();

        public SelectApplicationControlVM()
        {
            OkButtonCommand = new CustomCommand(parameter => CloseDialog(true));
            CancelButtonCommand = new CustomCommand(parameter => CloseDialog(false));
        }

        public override string Title => Resources.rdbShareSpecificApplication_Text;
        public override Visibility BottomPanelVisibility => Visibility.Visible;
        public override Visibility OkButtonVisibility => Visibility.Visible;
        public override Visibility CancelButtonVisibility => Visibility.Visible;

        protected IncomingConnection IncomingConnection { get; private set; }
        protected ConnectionControlVM Owner { get; private set; }

        public ObservableCollection<WindowInfoItem> Windows { get; } = new ObservableCollection<WindowInfoItem>();

        public ObservableCollection<MonitorParameters> Monitors
        {
            get => _monitors;
            set
            {
                _monitors = value ?? new ObservableCollection<MonitorParameters>();
                SelectedMonitor ??= _monitors.FirstOrDefault();
                OnPropertyChanged(nameof(Monitors));
            }
        }

        public bool ShareEntireScreen
        {
            get => _shareEntireScreen;
            set
            {
                _shareEntireScreen = value;
                OnPropertyChanged(nameof(ShareEntireScreen));
            }
        }

        public MonitorParameters SelectedMonitor
        {
            get => _selectedMonitor;
            set
            {
                _selectedMonitor = value;
                OnPropertyChanged(nameof(SelectedMonitor));
            }
        }

        public WindowInfoItem SelectedWindow
        {
            get => _selectedWindow;
            set
            {
                if (_selectedWindow != null)
                    _selectedWindow.IsSelected = false;
                _selectedWindow = value;
                if (_selectedWindow != null)
                {
                    _selectedWindow.IsSelected = true;
                    ShareEntireScreen = false;
                }
                OnPropertyChanged(nameof(SelectedWindow));
            }
        }

        /// <summary>
        /// For the client of incomingConnection: the top windows of this desktop to choose from, the
        /// one shared so far selected.
        /// </summary>
        public virtual void Setup(IncomingConnection incomingConnection, bool pinMode, ConnectionControlVM owner, bool otherConnectionsExist,
            WindowInfoBase selectedWindow = null)
        {
            IncomingConnection = incomingConnection;
            Owner = owner;
            Windows.Clear();
            foreach (var window in WindowInfo.GetApplicationWindows())
                Windows.Add(new WindowInfoItem(window));
            var selected = selectedWindow == null ? null : Windows.FirstOrDefault(item => (long)item.HWnd == selectedWindow.Handle);
            if (selected != null)
                SelectedWindow = selected;
        }

        /// <summary>
        /// The selected window first.
        /// </summary>
        public void SortToSelectedWindow()
        {
            if (_selectedWindow == null || !Windows.Contains(_selectedWindow))
                return;
            Windows.Move(Windows.IndexOf(_selectedWindow), 0);
        }
    }
}
