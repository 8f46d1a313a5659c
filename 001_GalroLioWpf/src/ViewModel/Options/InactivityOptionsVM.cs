using System.ComponentModel;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel.Options
{
    /// <summary>
    /// Edits an InactivityConfig (disconnect after so many minutes without input); the security
    /// page sets its caption and enables it with unattended access.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class InactivityOptionsVM : INotifyPropertyChanged
    {
        private bool _enabled;
        private string _minutesStringValue;
        private bool _controlEnabled = true;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string EnabledCaption { get; set; }

        public string EnabledToolTip { get; set; }

        public bool Enabled
        {
            get => _enabled;
            set { _enabled = value; OnPropertyChanged(nameof(Enabled)); }
        }

        public string MinutesStringValue
        {
            get => _minutesStringValue;
            set { _minutesStringValue = value; OnPropertyChanged(nameof(MinutesStringValue)); }
        }

        public bool ControlEnabled
        {
            get => _controlEnabled;
            set { _controlEnabled = value; OnPropertyChanged(nameof(ControlEnabled)); }
        }

        public void Load(InactivityConfig config)
        {
            Enabled = config.Enabled;
            MinutesStringValue = config.Minutes.ToString();
        }

        /// <summary>
        /// Minutes that don't parse as a positive number keep the saved ones.
        /// </summary>
        public void Save(InactivityConfig config)
        {
            config.Enabled = Enabled;
            if (int.TryParse(MinutesStringValue, out var minutes) && minutes > 0)
                config.Minutes = minutes;
        }
    }
}
