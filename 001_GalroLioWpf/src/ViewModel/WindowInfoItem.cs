/*
 * Wraps a WindowInfo for data binding in a selectable list. It passes through the window's title
 * and handle, and converts its bitmap to a WPF BitmapSource. IsSelected is the only stored state
 * that raises PropertyChanged.
 */
using GalroLio.CommonHelpers.WinApi;
using TorbeRo.Shared;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace GalroLio.Wpf.ViewModel
{
    [System.Reflection.Obfuscation]
    public class WindowInfoItem : INotifyPropertyChanged
    {
        private readonly WindowInfo _windowInfo;
        private bool _isSelected;
        public WindowInfo WindowInfo
        {
            get { return _windowInfo; }
        }

        /// <summary>
        /// Converts the bitmap again on every read; nothing caches the result, so each binding and
        /// each SelectedApplicationScreen get repeats the conversion.
        /// </summary>
        public BitmapSource Image { get { return WpfHelper.ToBitmapSource(_windowInfo.Bitmap); } }

        public Image SelectedApplicationScreen
        {
            get
            {
                // Builds a new Image control on every get, leaving Source unset when the
                // conversion gives null.
                var image = new Image();
                if (Image != null)
                    image.Source = Image;
                return image;
            }
        }
        public string Title { get { return _windowInfo.Title; } }
        public IntPtr HWnd { get { return _windowInfo.HWnd; } }
        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; OnPropertyChanged("IsSelected"); } }

        public WindowInfoItem(WindowInfo windowInfo)
        {
            _windowInfo = windowInfo;
            OnPropertyChanged("Image");
            OnPropertyChanged("Title");
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
