/*
 * Bindable string entry with a position and a last-item flag. Each setter raises PropertyChanged,
 * even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Reflection;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class StringItemVM : INotifyPropertyChanged
    {
        private string _value;

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        private int _index;

        /// <summary>
        /// The position is set by the owner of the list; this class does not keep it in step with
        /// the entry's place in any collection.
        /// </summary>
        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                OnPropertyChanged(nameof(Index));
            }
        }

        /// <summary>
        /// Starts true, so a new entry counts as last until its owner sets the flag to false.
        /// </summary>
        private bool _isLast = true;

        public bool IsLast
        {
            get => _isLast;
            set
            {
                _isLast = value;
                OnPropertyChanged(nameof(IsLast));
            }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
