/*
 * Holds the target that a volume control binds to. VolumeControl starts as the app-wide RaAudio
 * instance and can be replaced by any other IVolumeControl, raising a change so bindings follow.
 */
using System.ComponentModel;
using System.Reflection;
using GalroLio.Common;

namespace GalroLio.Wpf.ViewModel
{
    [Obfuscation]
    public class VolumeControlVM : INotifyPropertyChanged
    {
        public IVolumeControl VolumeControl 
        {
            get => _volumeControl; 
            set 
            {
                _volumeControl = value; 
                OnPropertyChanged(nameof(VolumeControl));
            } 
        }
        private IVolumeControl _volumeControl = RaAudio.Instance;
        
        /// <summary>
        /// A plain field, so changing it raises no notification.
        /// </summary>
        public bool AutoClose = true;
        
        #region Implementation of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
