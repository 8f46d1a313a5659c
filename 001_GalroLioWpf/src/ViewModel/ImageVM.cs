using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Reflection;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// Holds one remote monitor's latest frame and its reported size.
    /// </summary>
    [Obfuscation]
    public class ImageVM : INotifyPropertyChanged
    {
        private const string ClsName = "ImageVM";

        private WriteableBitmap _image;
        private double _imageWidth;
        private double _imageHeight;

        public int MonitorIndex { get; private set; }

        public WriteableBitmap Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }

        public double ImageWidth
        {
            get
            {
                return _imageWidth;
            }
            set
            {
                _imageWidth = value;
                OnPropertyChanged("ImageWidth");
            }
        }

        public double ImageHeight
        {
            get
            {
                return _imageHeight;
            }

            set
            {
                _imageHeight = value;
                OnPropertyChanged("ImageHeight");
            }
        }

        public ImageVM(int monitorIndex)
        {
            MonitorIndex = monitorIndex;
        }

        /// <summary>
        /// Copies a GDI bitmap into a new frozen WriteableBitmap and raises one notification for
        /// the replacement. If the conversion fails, the previous frame stays.
        /// </summary>
        public void SetImage(IntPtr hBitmap)
        {
            try
            {
#pragma warning disable CA1416 // it is Windows-only API
                var bmp = System.Drawing.Image.FromHbitmap(hBitmap);
                // Locking as 32bpp ARGB gives the same in-memory byte order as Bgra32, so the rows
                // copy without conversion.
                var bitmapData = bmp.LockBits(
                    new Rectangle(0, 0, bmp.Width, bmp.Height), 
                    ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // For example, a width of 1920 gives a stride of 7680 bytes; times 1080 rows that
                // is 8,294,400 bytes.
                var bufferSize = Math.Abs(bitmapData.Stride) * bmp.Height;
                var bounds = new System.Windows.Int32Rect(0, 0, bmp.Width, bmp.Height);

                _image = new WriteableBitmap(
                    bmp.Width, bmp.Height, 96, 96, PixelFormats.Bgra32, null);

                _image.Lock();
                _image.AddDirtyRect(bounds);
                _image.WritePixels(bounds, bitmapData.Scan0, bufferSize, bitmapData.Stride);
                _image.Unlock();

                // A frozen bitmap can be read from any thread and is no longer tracked for
                // changes.
                if (_image.CanFreeze)
                {
                    _image.Freeze();
                }

                // The bits are unlocked before disposal because WritePixels reads directly from
                // Scan0.
                bmp.UnlockBits(bitmapData);
                bmp.Dispose();
#pragma warning restore CA1416 // it is Windows-only API

                OnPropertyChanged("Image");
            }
            catch (ExternalException e)
            {
                // "A generic error occurred in GDI+." - From msdn:
                /*
                !!! Attempting to save an image to a file by using two instances of the same Image object
                can generate an "A generic error occurred in GDI+" exception!!!
                There are two situations in which this problem may arise:
                ... not our case
                2) You call the Save method of the image class.To work around this problem, get two instances of the image.
                You can do this by creating two Bitmap objects from the same file. The following C# code demonstrates this technique. 
                ... Sample ...
                */
                if (!e.Message.Contains("GDI+"))
                {
                    Logger.Error(ClsName + ".SetImage", e);
                }
            }
            catch (Exception e)
            {
                Logger.Error(ClsName + ".SetImage", e);
            }
        }

        /// <summary>
        /// Stores the size the remote side reported, which is independent of the last frame's pixel
        /// size.
        /// </summary>
        public void SetImageSize(System.Drawing.Size size)
        {
            try
            {
                ImageWidth = size.Width;
                ImageHeight = size.Height;
            }
            catch (Exception e)
            {
                Logger.Error(ClsName + ".SetImageSize", e);
            }
        }

        #region INotifyPropertyChanged support

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
