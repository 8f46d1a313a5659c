/*
 * Applies the same pattern to bitmap size modes: each RaBitmapSizeUi wraps one BitmapSizeMode with
 * a notifying IsActive flag, and GetCollection builds one item per defined enum value with only
 * the requested mode active.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using GalroLio.Common;

#nullable enable
namespace GalroLio.Wpf
{

    [Obfuscation]
    public class RaBitmapSizeUi : RaBitmapSize, INotifyPropertyChanged
	{
        private bool _isActive;

        public RaBitmapSizeUi(BitmapSizeMode mode) : base(mode)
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
                // The notification fires on every set, including ones that leave the value
                // unchanged.
                OnPropertyChanged("IsActive");
            }
        }

		public override string ToString()
		{
			return Dsc;
		}
        
        public static ObservableCollection<RaBitmapSizeUi> GetCollection(BitmapSizeMode activeMode)
        {
	        var raBitmapSizeCollection = new ObservableCollection<RaBitmapSizeUi>();
	        var vals = (BitmapSizeMode[])Enum.GetValues(typeof(BitmapSizeMode));
	        // Enum.GetValues returns the values sorted by their numeric value, so the reversal
	        // lists the largest first; for example, values 0, 1, 2 appear as 2, 1, 0.
	        Array.Reverse(vals);
            foreach (BitmapSizeMode mode in vals)
            {
	            var raBitmapSizeUi = new RaBitmapSizeUi(mode);
                // If activeMode is not a defined enum value, no item in the collection is active.
                raBitmapSizeUi.IsActive = mode == activeMode;
                raBitmapSizeCollection.Add(raBitmapSizeUi);
            }

            return raBitmapSizeCollection;
        }
        
        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
