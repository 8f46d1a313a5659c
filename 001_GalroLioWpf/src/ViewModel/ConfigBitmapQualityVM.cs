/*
 * View model for a dialog that picks screen image quality, image size and frame rate, either
 * through named presets or a custom pair. Init fills the option collections from the incoming
 * config and maps its quality and size pair to a preset, falling back to CustomSettings. Choosing
 * a preset pushes its pair into the two selections. Changing either selection looks the pair up
 * again to find the matching preset, and _skipConfigModeChanged stops that lookup while a preset
 * is being applied. Init must run before anything reads the selections or BitmapModeWarning, and
 * ResultViewConfig turns the final selections into a new config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using GalroLio.Common;
using GalroLio.Common.WebRtc;
using GalroLio.CommonHelpers;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation(Exclude = true, Feature = "all")]
    public class ConfigBitmapQualityVM : DialogWindowVM
    {
        /// <summary>
        /// Preset table from each ConfigBitmapQualityMode to a quality and size pair. The
        /// CustomSettings entry is changed in place so it holds the last custom pair.
        /// </summary>
        private readonly Dictionary<ConfigBitmapQualityMode, BitmapMode> _configModes;
        /// <summary>
        /// Remote monitor sizes, set by Init and checked by BitmapModeWarning; null until Init
        /// runs.
        /// </summary>
        private List<System.Drawing.Size> _monitorSizes;

        public ConfigBitmapQualityVM()
        {
            _configModes = new Dictionary<ConfigBitmapQualityMode, BitmapMode>();
            _configModes.Add(ConfigBitmapQualityMode.BestQuality, new BitmapMode(BitmapQualityMode.LimitSize, BitmapSizeMode.Size100));
            _configModes.Add(ConfigBitmapQualityMode.BestPerfomance,new BitmapMode(BitmapQualityMode.Old, BitmapSizeMode.Size100));
            _configModes.Add(ConfigBitmapQualityMode.LowestTraffic, new BitmapMode(BitmapQualityMode.HardwareJpegSse41,BitmapSizeMode.Size75));
            // CustomSettings starts with the same pair as BestPerfomance, so a lookup of that pair
            // returns whichever of the two the dictionary enumerates first.
            _configModes.Add(ConfigBitmapQualityMode.CustomSettings, new BitmapMode(BitmapQualityMode.Old, BitmapSizeMode.Size100));

            // Both commands end in CloseCommand and differ only in the DialogResult they set.
            OkButtonCommand = new CustomCommand(OkCommand);
            CancelButtonCommand = new CustomCommand(CancelCommand);
        }

        /// <summary>
        /// Sets up the collections before any selection is made, because SetBitmapMode and
        /// SetFrameRateMode pick items out of these collections with First.
        /// </summary>
        public void Init(List<System.Drawing.Size> monitorSizes, ScreenViewConfigBase config, RaVersionInfo serverVersion, 
            bool isWebRtcMediaChannel)
        {
            _monitorSizes = monitorSizes;

            BitmapQualityCollection = RaBitmapQualityUi.GetCollection(config.BitmapQualityMode, serverVersion);
            BitmapSizeCollection = RaBitmapSizeUi.GetCollection(config.BitmapSizeMode);
            FrameRateCollection = RaFrameRateUi.GetCollection(config.FrameRateMode);
            // Quality choice is disabled on a WebRtc media channel; BitmapQualityTooltip then
            // returns the explanation.
            BitmapQualityModeEnabled = !isWebRtcMediaChannel;
            AutoAdjustBitmapSize = config.AutoAdjustBitmapSize;
            // The frame rate selector stays disabled here, though its selection is still restored
            // from the config below.
            FrameRateModeEnabled = false;

            var incomingBitmapMode = new BitmapMode(config.BitmapQualityMode, config.BitmapSizeMode);
            var configMode= _configModes.FirstOrDefault(item => item.Value.Equals(incomingBitmapMode));
            // FirstOrDefault returns a default pair with a null Value when no preset equals the
            // incoming pair, so such a pair is treated as custom.
            if (configMode.Value == null)
            {
                configMode = new KeyValuePair<ConfigBitmapQualityMode, BitmapMode>(ConfigBitmapQualityMode.CustomSettings, incomingBitmapMode);
            }
            // Example: an incoming pair that matches no preset is copied into the CustomSettings
            // entry and applied to the selections. Setting ConfigMode afterwards applies the same
            // pair again.
            if (configMode.Key==ConfigBitmapQualityMode.CustomSettings)
            {
                _configModes[ConfigBitmapQualityMode.CustomSettings].QualityMode = config.BitmapQualityMode;
                _configModes[ConfigBitmapQualityMode.CustomSettings].SizeMode = config.BitmapSizeMode;
                SetBitmapMode(ConfigBitmapQualityMode.CustomSettings);
            }
            // The setter selects the preset's items with First, which throws
            // InvalidOperationException if the collections have no item for that mode.
            ConfigMode = configMode.Key;
            SetFrameRateMode(config.FrameRateMode);
        }

        private ConfigBitmapQualityMode _configMode;
        /// <summary>
        /// Assigning a mode immediately overwrites both selections with the preset's pair.
        /// </summary>
        public ConfigBitmapQualityMode ConfigMode
        {
            get { return _configMode; }
            set
            {
                _configMode = value; 
                OnPropertyChanged("ConfigMode");
                SetBitmapMode(_configMode);
            }
        }

        /// <summary>
        /// True while SetBitmapMode assigns the two selections. Without it, the first assignment
        /// would pair the new quality with the old size. CheckConfigMode could then switch to
        /// CustomSettings and overwrite the stored custom pair in the middle of the update.
        /// </summary>
        private bool _skipConfigModeChanged = false;

        private void SetBitmapMode(ConfigBitmapQualityMode configMode)
        {
            _skipConfigModeChanged = true;
            var bitmapMode = _configModes[configMode];
            SelectedBitmapQuality =
                BitmapQualityCollection.First(item => item.Mode == bitmapMode.QualityMode);
            SelectedBitmapSize = BitmapSizeCollection.First(item => item.Mode == bitmapMode.SizeMode);
            // In custom mode, the stored pair is written back from the selected items.
            if (ConfigMode == ConfigBitmapQualityMode.CustomSettings)
            {
                _configModes[ConfigBitmapQualityMode.CustomSettings].QualityMode = SelectedBitmapQuality.Mode;
                _configModes[ConfigBitmapQualityMode.CustomSettings].SizeMode = SelectedBitmapSize.Mode;
            }
            _skipConfigModeChanged = false;
        }

        /// <summary>
        /// Throws if FrameRateCollection has no item for the given mode.
        /// </summary>
        private void SetFrameRateMode(FrameRateMode frameRateMode)
        {
            SelectedFrameRate =
                FrameRateCollection.First(item => item.Mode == frameRateMode);
        }

        private System.Collections.ObjectModel.ObservableCollection<RaBitmapQualityUi> _bitmapQualityCollection;

        public System.Collections.ObjectModel.ObservableCollection<RaBitmapQualityUi>
            BitmapQualityCollection
        {
            get { return _bitmapQualityCollection; }
            set { _bitmapQualityCollection = value; OnPropertyChanged("BitmapQualityCollection"); }
        }

        private RaBitmapQualityUi _selectedBitmapQuality;

        public RaBitmapQualityUi SelectedBitmapQuality
        {
            get { return _selectedBitmapQuality; }
            set
            {
                // A new quality changes the warning and may change which preset the pair matches.
                _selectedBitmapQuality = value; OnPropertyChanged("SelectedBitmapQuality");
                OnPropertyChanged("BitmapModeWarning");
                CheckConfigMode();
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<RaBitmapSizeUi> _bitmapSizeCollection;

        public System.Collections.ObjectModel.ObservableCollection<RaBitmapSizeUi>
            BitmapSizeCollection
        {
            get { return _bitmapSizeCollection; }
            set { _bitmapSizeCollection = value; OnPropertyChanged("BitmapSizeCollection"); }
        }

        private RaBitmapSizeUi _selectedBitmapSize;

        public RaBitmapSizeUi SelectedBitmapSize
        {
            get { return _selectedBitmapSize; }
            // Same follow-up as SelectedBitmapQuality: the warning is refreshed and the preset is
            // derived again.
            set { _selectedBitmapSize = value; OnPropertyChanged("SelectedBitmapSize"); 
                OnPropertyChanged("BitmapModeWarning");
                CheckConfigMode();
            }
        }

        private bool _autoAdjustBitmapSize;

        public bool AutoAdjustBitmapSize
        {
            get { return _autoAdjustBitmapSize; }
            set
            {
                _autoAdjustBitmapSize = value;
                OnPropertyChanged("AutoAdjustBitmapSize");
            }
        }

        private System.Collections.ObjectModel.ObservableCollection<RaFrameRateUi> _frameRateCollection;

        public System.Collections.ObjectModel.ObservableCollection<RaFrameRateUi>
            FrameRateCollection
        {
            get { return _frameRateCollection; }
            set { _frameRateCollection = value; OnPropertyChanged("FrameRateCollection"); }
        }

        private RaFrameRateUi _selectedFrameRate;

        public RaFrameRateUi SelectedFrameRate
        {
            get { return _selectedFrameRate; }
            set { _selectedFrameRate = value; OnPropertyChanged("SelectedFrameRate"); }
        }

        /// <summary>
        /// Returns the resource warning when the selected pair is not valid for at least one
        /// monitor size. It returns empty when either selection is null or the size list is empty.
        /// </summary>
        public string BitmapModeWarning
        {
            get
            {
                if (SelectedBitmapQuality == null)
                    return string.Empty;
                if (SelectedBitmapSize == null)
                    return string.Empty;
                string warning = string.Empty;
                var _bitmapMode = new BitmapMode(SelectedBitmapQuality.Mode, SelectedBitmapSize.Mode);
                if (_monitorSizes.Any(item => !_bitmapMode.IsValidForSize(item)))
                    warning = Resources.strNotRecommendedForCurrentRemoteResolution;
                return warning;
            }
        }

        /// <summary>
        /// Finds the preset that matches the current pair by comparing QualityMode and SizeMode
        /// field by field. Example: HardwareJpegSse41 with Size75 gives LowestTraffic. A pair that
        /// matches nothing becomes the new custom pair.
        /// </summary>
        private void CheckConfigMode()
        {
            // Skips while a selection is still null, such as during the first assignments in Init.
            if (_selectedBitmapSize == null)
                return;
            if (_selectedBitmapQuality == null)
                return;
            if (_skipConfigModeChanged)
                return;
            var configMode = _configModes.FirstOrDefault(item => item.Value.SizeMode == SelectedBitmapSize.Mode && item.Value.QualityMode == SelectedBitmapQuality.Mode);
            if (configMode.Value == null)
            {
                // The pair is stored before ConfigMode is set, because that setter calls
                // SetBitmapMode, which reads this entry back into the selections. Without it the
                // selections would revert to the older custom pair.
                _configModes[ConfigBitmapQualityMode.CustomSettings].QualityMode = SelectedBitmapQuality.Mode;
                _configModes[ConfigBitmapQualityMode.CustomSettings].SizeMode = SelectedBitmapSize.Mode;
                ConfigMode = ConfigBitmapQualityMode.CustomSettings;
            }
            else
            {
                ConfigMode = configMode.Key;
            }
        }

        /// <summary>
        /// The setter also raises BitmapQualityTooltip, because the tooltip text depends on this
        /// flag.
        /// </summary>
        private bool _bitmapQualityModeEnabled;

        public bool BitmapQualityModeEnabled
        {
            get { return _bitmapQualityModeEnabled; }
            set
            {
                _bitmapQualityModeEnabled = value; 
                OnPropertyChanged("BitmapQualityModeEnabled");
                OnPropertyChanged("BitmapQualityTooltip");
            }
        }

        private bool _frameRateModeEnabled;

        public bool FrameRateModeEnabled
        {
            get { return _frameRateModeEnabled; }
            set { 
                _frameRateModeEnabled = value; 
                OnPropertyChanged("FrameRateModeEnabled");
            }
        }

        /// <summary>
        /// Returns null while quality selection is enabled.
        /// </summary>
        public string BitmapQualityTooltip
        {
            get
            {
                if (!_bitmapQualityModeEnabled)
                {
                    return Resources.strConfigBitmapQualityDisabled_WebRtc;
                }

                return null;
            }
        }


        /// <summary>
        /// Builds a new config on each read. It reads Mode from all three selections, so Init must
        /// have set them first.
        /// </summary>
        public ScreenViewConfigBase ResultViewConfig
        {
            get
            {
                return new ScreenViewConfigBase()
                {
                    BitmapQualityMode = SelectedBitmapQuality.Mode,
                    AutoAdjustBitmapSize = AutoAdjustBitmapSize,
                    BitmapSizeMode = SelectedBitmapSize.Mode,
                    FrameRateMode = SelectedFrameRate.Mode
                };
            }
        }

        /// <summary>
        /// OK closes the dialog with a true result.
        /// </summary>
        private void OkCommand(object emptyObject)
        {
            CloseCommand(true);
        }

        /// <summary>
        /// Cancel closes the dialog with a false result.
        /// </summary>
        private void CancelCommand(object emptyObject)
        {
            CloseCommand(false);
        }

        /// <summary>
        /// DialogResult is set before closing so the caller can read it after the window goes. With
        /// no owner window, OnClosed is raised directly.
        /// </summary>
        private void CloseCommand(bool dialogResult)
        {
            DialogResult = dialogResult;

            if (OwnerWindow == null)
            {
                OnClosed();
            }
            else
            {
                OwnerWindow.Close();
            }
        }

        /// <summary>
        /// The title text comes from the resource strings.
        /// </summary>
        public override string Title
        {
            get { return Resources.dlgAdjustImageQuality_Title; }
        }

        /// <summary>
        /// The bottom panel is visible so the OK and Cancel buttons can be shown.
        /// </summary>
        public override Visibility BottomPanelVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public override Visibility OkButtonVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The Cancel button is shown so the dialog can close with a false result.
        /// </summary>
        public override Visibility CancelButtonVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }
    }
}
