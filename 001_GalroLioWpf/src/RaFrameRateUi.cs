/*
 * Wraps frame-rate modes for data binding: each entry adds an IsActive flag that raises change
 * notifications, and GetCollection builds one entry per valid mode.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalroLio.Common.WebRtc;
using System.ComponentModel;

namespace GalroLio.Wpf
{
    public class RaFrameRateUi : RaFrameRate, INotifyPropertyChanged
    {
        private bool _isActive;

        public RaFrameRateUi(FrameRateMode mode) : base(mode)
        { }

        public bool IsActive
        {
            get => _isActive;
            set
            {
                // Raises the notification on every assignment, even when the value is unchanged.
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Lists and combo boxes bound to these entries show the base description.
        /// </summary>
        public override string ToString() => base.Dsc;

        public static ObservableCollection<RaFrameRateUi> GetCollection(FrameRateMode activeMode)
        {
            List<FrameRateMode> validModes = RaFrameRate.GetValidModes();
            ObservableCollection<RaFrameRateUi> collection = new ObservableCollection<RaFrameRateUi>();
            // Only the entry equal to activeMode is marked active; if activeMode is not among the
            // valid modes, no entry is active.
            foreach (FrameRateMode validMode in validModes)
            {
                RaFrameRateUi frameRate = new RaFrameRateUi(validMode)
                {
                    IsActive = (validMode == activeMode)
                };
                collection.Add(frameRate);
            }
            return collection;
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion        
    }
}
