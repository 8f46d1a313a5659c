/*
 * Wraps a bitmap quality mode from RaBitmapQuality as a bindable item with an IsActive flag and
 * builds the list of choices for a UI. GetCollection asks the base class for the modes valid for
 * the given server version and marks the item matching the requested mode as active.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using GalroLio.Common;
using GalroLio.CommonHelpers;

#nullable enable
namespace GalroLio.Wpf
{
    [Obfuscation]
    public class RaBitmapQualityUi : RaBitmapQuality, INotifyPropertyChanged
    {
        private bool _isActive;

        public RaBitmapQualityUi(BitmapQualityMode mode) : base(mode)
        {
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }

            set
            {
                _isActive = value;
                // Raises PropertyChanged on every assignment, even when the value does not change.
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Lets controls that display items through ToString show the base class's Dsc text.
        /// </summary>
        public override string ToString()
        {
            return Dsc;
        }

        public static ObservableCollection<RaBitmapQualityUi> GetCollection(BitmapQualityMode activeMode,
            RaVersionInfo serverVersion)
        {
            var validModes = GetValidModes(true, serverVersion);
            // An active mode the server does not offer is replaced by Lossless; if Lossless is
            // also missing from the valid modes, no item ends up active.
            if (!validModes.Contains(activeMode))
            {
                activeMode = BitmapQualityMode.Lossless;
            }
            
            var qualCollection = new ObservableCollection<RaBitmapQualityUi>();

            foreach (var mode in validModes)
            {
                var raBitmapQualityUi = new RaBitmapQualityUi(mode);
                raBitmapQualityUi.IsActive = mode == activeMode;
                qualCollection.Add(raBitmapQualityUi);
            }

            return qualCollection;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
