using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// Asks where reserved key combinations (such as the one just pressed, KeyCombination) apply: on the
    /// remote computer, on this one, or nowhere. The chosen item is ApplyRkcMode.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class ApplyReservedKeyCombinationVM : DialogWindowVM
    {
        private string _keyCombination;
        private ModeItem _applyRkcMode;

        public class ModeItem
        {
            public ApplyReservedKeyCombinationsMode Mode { get; set; }
            public string Dsc => ApplyReservedKeyCombinationsModes.GetDsc(Mode);
        }

        public ApplyReservedKeyCombinationVM()
        {
            BottomPanelVisibility = Visibility.Visible;
            OkButtonVisibility = Visibility.Visible;
            CancelButtonVisibility = Visibility.Visible;
            Modes = Enum.GetValues(typeof(ApplyReservedKeyCombinationsMode)).Cast<ApplyReservedKeyCombinationsMode>()
                .Select(mode => new ModeItem { Mode = mode }).ToList();
            _applyRkcMode = Modes.First(item => item.Mode == RaConfig.Instance.ClientConfig.ApplyReservedKeyCombinationsMode);
        }

        public override bool OkButtonIsDefault => true;

        public List<ModeItem> Modes { get; }

        public string KeyCombination
        {
            get => _keyCombination;
            set
            {
                _keyCombination = value;
                OnPropertyChanged(nameof(KeyCombination));
            }
        }

        public ModeItem ApplyRkcMode
        {
            get => _applyRkcMode;
            set
            {
                _applyRkcMode = value;
                OnPropertyChanged(nameof(ApplyRkcMode));
            }
        }
    }
}
