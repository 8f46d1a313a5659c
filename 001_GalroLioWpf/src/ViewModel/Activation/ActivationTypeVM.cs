/*
 * Bindable item describing one activation choice: an image id, a title, a description, checked and
 * enabled flags, a visibility and the ActivationTypeEnum it stands for. Every setter stores the
 * value and then raises PropertyChanged with the property's name. A bound view therefore refreshes
 * after each assignment, even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace GalroLio.Wpf.ViewModel.Activation
{
    [Obfuscation(Feature = "renaming", Exclude = false, ApplyToMembers = false)]
    public class ActivationTypeVM : INotifyPropertyChanged
    {
        private string _imageId;
        private string _title;
        private string _description;
        private bool _isChecked;
        /// <summary>
        /// Items start enabled. Every other field keeps its default (null strings, false,
        /// Visibility.Visible, the enum's zero value) until it is set.
        /// </summary>
        private bool _isEnabled = true;
        private Visibility _visibility;
        private ActivationTypeEnum _activationType;

        public string ImageId
        {
            get { return _imageId; }
            set
            {
                _imageId = value;
                OnPropertyChanged("ImageId");
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public bool Checked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("Checked");
            }
        }

        public bool Enabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }

        public ActivationTypeEnum ActivationType
        {
            get { return _activationType; }
            set
            {
                _activationType = value;
                OnPropertyChanged("ActivationType");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call makes raising the event a no-op when nothing is subscribed.
        /// The string passed in must match the property name exactly, or bindings will not refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
