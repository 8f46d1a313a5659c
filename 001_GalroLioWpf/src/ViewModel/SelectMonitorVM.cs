using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using GalroLio.Common;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// One item of the monitor menu: a monitor (Index 0 and up), or all monitors in one window
    /// (AllMonitorsInOneWindowIndex) or in separate windows (AllMonitorsInSeparateWindowsIndex).
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class MonitorParameters : INotifyPropertyChanged
    {
        public const int AllMonitorsInOneWindowIndex = -1;
        public const int AllMonitorsInSeparateWindowsIndex = -2;

        private bool _isActive;
        private ObservableCollection<ScreenResolutionUi> _screenResolutions;
        private ImageSource _image;

        public MonitorParameters(int index, bool isPrimary, bool isActive)
        {
            Index = index;
            IsPrimary = isPrimary;
            _isActive = isActive;
        }

        public int Index { get; }
        public bool IsPrimary { get; }

        /// <summary>How the item shows the monitors (ScreenConfig.ValidateMonitorItemIndex's mapping).</summary>
        public MultiMonitorMode MultiMonitorMode => Index == AllMonitorsInSeparateWindowsIndex
            ? MultiMonitorMode.AllMonitorsOnMultipleWindows
            : MultiMonitorMode.AllMonitorsOnSingleWindow;

        public string DisplayName => Index switch
        {
            AllMonitorsInOneWindowIndex => Resources.mnuMultipleMonitorsInOneWindow,
            AllMonitorsInSeparateWindowsIndex => Resources.mnuMultipleMonitorsInSeparateWindows,
            _ => IsPrimary ? Resources.mnuActiveMonitorPrimary : $"{Resources.mnuActiveMonitorRegular} {Index + 1}"
        };

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public ObservableCollection<ScreenResolutionUi> ScreenResolutions
        {
            get => _screenResolutions;
            set
            {
                _screenResolutions = value;
                OnPropertyChanged(nameof(ScreenResolutions));
            }
        }

        /// <summary>A snapshot of the monitor, shown when choosing the monitor to share.</summary>
        public ImageSource Image => _image;

        public void SetBitmapImage(Image image)
        {
            _image = image is Bitmap bitmap ? bitmap.ToImageSource() : null;
            OnPropertyChanged(nameof(Image));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// The monitor menu of a screen config: the viewer's choice of the remote monitors shown, or the
    /// presenter's choice of the monitors a meeting shares.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class SelectMonitorVM : INotifyPropertyChanged
    {
        private bool _vddVisible;

        public ObservableCollection<MonitorParameters> Monitors { get; } = new ObservableCollection<MonitorParameters>();

        /// <summary>Takes the item's Index.</summary>
        public ICommand ToggleMonitorCommand { get; set; }
        public ICommand ToggleVddCommand { get; set; }

        /// <summary>Virtual displays can be offered: an unattended or managed session with a provider's servers.</summary>
        public bool VddVisible
        {
            get => _vddVisible;
            private set
            {
                _vddVisible = value;
                OnPropertyChanged(nameof(VddVisible));
            }
        }

        /// <summary>
        /// The viewer's menu from the remote screen config: each monitor, and with several the two ways of
        /// showing them all (not in meetings, where the presenter chooses).
        /// </summary>
        public void SetMonitorsOnClient(ScreenConfig config, bool isMeetingMode, bool isManaged, ProviderInfo providerInfo)
        {
            Fill(config, !isMeetingMode);
            VddVisible = !isMeetingMode && (isManaged || providerInfo != null);
        }

        /// <summary>
        /// The presenter's menu of this computer's monitors for a meeting.
        /// </summary>
        public void SetMonitorsOnServerForMeeting(ScreenConfig config)
        {
            Fill(config, true);
        }

        private void Fill(ScreenConfig config, bool withAllMonitors)
        {
            var active = config.GetActiveMonitorIndexes();
            Monitors.Clear();
            for (var i = 0; i < config.MonitorsCount; i++)
                Monitors.Add(new MonitorParameters(i, i == config.PrimaryMonitorIndex, active.Count == 1 && active[0] == i));
            if (!withAllMonitors || config.MonitorsCount < 2)
                return;
            Monitors.Add(new MonitorParameters(MonitorParameters.AllMonitorsInOneWindowIndex, false,
                active.Count > 1 && config.MultiMonitorMode == MultiMonitorMode.AllMonitorsOnSingleWindow));
            Monitors.Add(new MonitorParameters(MonitorParameters.AllMonitorsInSeparateWindowsIndex, false,
                active.Count > 1 && config.MultiMonitorMode == MultiMonitorMode.AllMonitorsOnMultipleWindows));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
