/*
 * Bindable entry in a directory history list. Name raises change notification, KnownFolderId is a
 * plain field, and ApplyCommand is supplied by whoever creates the entry.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class ListDirectoryHistoryItemVM : INotifyPropertyChanged
    {
        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// A plain field, so changes to it are not reported to bindings.
        /// </summary>
        public Guid KnownFolderId;

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public ICommand ApplyCommand { get; set; }

    }
}
