/*
 * Holds the editable values of the outgoing-connections page: the reserved key combinations mode
 * and the warning shown when the client window is closed. Load copies them from RaConfig.Instance,
 * and the setters raise PropertyChanged for binding. Save writes them back to the in-memory
 * configuration.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel.Options
{
    [Obfuscation(Feature = "base64-encryption_strings", Exclude = false, StripAfterObfuscation = true)]
    public class OutConnOptionsVM : INotifyPropertyChanged, IOptionsVM
    {
        #region ApplyRkcMode

        /// <summary>
        /// Holds one entry from OptionsVM.Instance.ApplyRkcModesCollection, so the bound selector
        /// can match it by reference.
        /// </summary>
        private ApplyRkcModeItem _applyRkcMode;
        public ApplyRkcModeItem ApplyRkcMode
        {
            get { return _applyRkcMode; }
            set
            {
                _applyRkcMode = value;
                OnPropertyChanged("ApplyRkcMode");
            }
        }

        #endregion

        #region ClientWindowSysCloseWarning

        private bool _clientWindowSysCloseWarning;
        public bool ClientWindowSysCloseWarning
        {
            get { return _clientWindowSysCloseWarning; }
            set
            {
                _clientWindowSysCloseWarning = value;
                OnPropertyChanged("ClientWindowSysCloseWarning");
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public void Load()
        {
            // First throws InvalidOperationException when no collection item has the configured
            // mode.
            ApplyRkcMode = OptionsVM.Instance.ApplyRkcModesCollection.First(a => a.Mode == RaConfig.Instance.ClientConfig.ApplyReservedKeyCombinationsMode);
            ClientWindowSysCloseWarning = RaConfig.Instance.AppFeaturesConfig.ClientWindowSysCloseWarning;
        }

        public void Save()
        {
            // The Configured flag is raised only when the mode actually differs. Confirming the
            // page without changing the mode leaves the flag as it was.
            if (RaConfig.Instance.ClientConfig.ApplyReservedKeyCombinationsMode != ApplyRkcMode.Mode)
            {
                RaConfig.Instance.ClientConfig.ApplyReservedKeyCombinationsModeConfigured = true;
                RaConfig.Instance.ClientConfig.ApplyReservedKeyCombinationsMode = ApplyRkcMode.Mode;
            }

            // Only the in-memory configuration is updated here. Save does not call
            // RaConfig.Instance.Save.
            RaConfig.Instance.AppFeaturesConfig.ClientWindowSysCloseWarning = ClientWindowSysCloseWarning;
        }
    }
}
