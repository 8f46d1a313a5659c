using System.ComponentModel;
using GalroLio.Common;
using TorbeRo.Shared.DynamicProxies;

namespace GalroLio.Wpf.ViewModel.Options
{
    /// <summary>
    /// Options page "General": start minimized, minimize and close to the tray.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming")]
    public class GeneralOptionsControlVM : OptionsPageVM
    {
        public override string Title => Properties.Resources.strGeneral;

        public GeneralOptionsControlVM()
        {
            var editObj = new GeneralOptionsVM();
            editObj.Load();
            EditObject = new DataErrorInfoProxy(editObj);
        }
    }

    /// <summary>
    /// The edited values of the General page (RaConfig.AppFeaturesConfig).
    /// </summary>
    [System.Reflection.Obfuscation]
    public class GeneralOptionsVM : INotifyPropertyChanged, IOptionsVM
    {
        private bool _startMinimized;
        private bool _minimizeToSysTray;
        private bool _closeToSysTray;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool StartMinimized
        {
            get => _startMinimized;
            set { _startMinimized = value; OnPropertyChanged(nameof(StartMinimized)); }
        }

        public bool MinimizeToSysTray
        {
            get => _minimizeToSysTray;
            set { _minimizeToSysTray = value; OnPropertyChanged(nameof(MinimizeToSysTray)); }
        }

        public bool CloseToSysTray
        {
            get => _closeToSysTray;
            set { _closeToSysTray = value; OnPropertyChanged(nameof(CloseToSysTray)); }
        }

        public void Load()
        {
            var config = RaConfig.Instance.AppFeaturesConfig;
            StartMinimized = config.StartMinimized;
            MinimizeToSysTray = config.MinimizeToSysTray;
            CloseToSysTray = config.CloseToSysTray;
        }

        public void Save()
        {
            var config = RaConfig.Instance.AppFeaturesConfig;
            config.StartMinimized = StartMinimized;
            config.MinimizeToSysTray = MinimizeToSysTray;
            config.CloseToSysTray = CloseToSysTray;
        }
    }
}
