/*
 * Maps mouse coordinates between the images shown in the owner window and the bitmaps behind them.
 * Either ResolveImageIndex overload records in the container which image holds the cursor or a
 * screen point, or -1. The constructor then reads that index once, through Correct, to set the
 * image's offset within the window and the width and height ratios. So the index must be resolved
 * before a corrector is built, and its results do not follow later layout or scroll changes. Every
 * lookup depends on the window elements named ScrollViewer and ImageItemsControl and on the
 * template element mainImage.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// Коррекция позиции курсора мыши
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class MousePositionCorrector
    {
        /// <summary>
        /// Prefix for the method name in error log entries.
        /// </summary>
        private const string ClsName = "MousePositionCorrector";

        /// <summary>
        /// Supplies the image list and the owner window, and holds the shared index of the image
        /// under the mouse, which both overloads write and Correct reads.
        /// </summary>
        private readonly RemoteDesktopWindowVMBase _container;
        private readonly int _x; // Сдвиг захватываемой картинки по горизонтали
        private readonly int _y; // Сдвиг захватываемой картинки по вертикали
        private readonly double _scaleFactorX; // Масштабный коэфициент по горизонтали
        private readonly double _scaleFactorY; // Масштабный коэфициент по вертикали

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="container">Контейнер ViewModel</param>
        /// <param name="scaleFactorX">Масштабный коэфициент по горизонтали</param>
        /// <param name="scaleFactorY">Масштабный коэфициент по вертикали</param>
        public MousePositionCorrector(RemoteDesktopWindowVMBase container, double scaleFactorX, double scaleFactorY)
        {
            _container = container;
            _scaleFactorX = scaleFactorX;
            _scaleFactorY = scaleFactorY;
            // The values are computed only here, so a new instance is needed after the layout or
            // the image under the mouse changes.
            Correct();
        }

        /// <summary>
        /// Смещение картинок по x
        /// </summary>
        public int XDelta { get; private set; }

        /// <summary>
        /// Смещение картинок по y
        /// </summary>
        public int YDelta { get; private set; }

        /// <summary>
        /// Коэффициент коррекции по x
        /// </summary>
        public double XCoeff { get; private set; }

        /// <summary>
        /// Коэффициент коррекции по y
        /// </summary>
        public double YCoeff { get; private set; }

        /// <summary>
        /// Сброс значений
        /// </summary>
        private void Clear()
        {
            // Neutral values, meaning no shift and a ratio of 1, which stay in place after every
            // early return in Correct.
            XDelta = 0;
            YDelta = 0;
            XCoeff = 1;
            YCoeff = 1;
        }

        /// <summary>
        /// Вычисление коррекций
        /// </summary>
        private void Correct()
        {
            try
            {
                Clear();
                if (_container.Images.Count == 0) // Если ничего нету - также возвращаем ноль
                {
                    return;
                }

                var scrollViewer = (ScrollViewer)_container.OwnerWindow.FindName("ScrollViewer");
                var itemsCtrl = (ItemsControl)_container.OwnerWindow.FindName("ImageItemsControl");
                if (itemsCtrl == null || scrollViewer == null)
                {
                    return; // Что-то пошло не так, причем, похоже, на постоянной основе....
                }

                // Set beforehand by ResolveImageIndex, where -1 means no image was found.
                var imgIndex = _container.ImageIndexWithMouse;
                if (imgIndex < 0)
                {
                    return; // Курсор где-то вне нашего окна
                }

                ContentPresenter childCp = null;
                try
                {
                    // Containers exist only for realized items; a null result or an out-of-range
                    // index both end the calculation with the neutral values.
                    childCp = (ContentPresenter)itemsCtrl.ItemContainerGenerator.ContainerFromIndex(imgIndex);
                }
                catch (IndexOutOfRangeException)
                {
                }

                if (childCp == null)
                {
                    return;
                }

                var image = (Image)childCp.ContentTemplate.FindName("mainImage", childCp);
                if (image == null)
                {
                    return;
                }

                // Takes the top-left corner of the image in window units and converts it to device
                // pixels with the scale factors. For example, a corner at (100, 50) with factors
                // of 1.5 gives XDelta 150 and YDelta 75, truncated toward zero.
                var transform = ((Visual)image).TransformToAncestor(_container.OwnerWindow);
                var offset = transform.Transform(new Point(0, 0));

                offset.X = offset.X * _scaleFactorX;
                offset.Y = offset.Y * _scaleFactorY;

                XDelta = (int)offset.X;
                YDelta = (int)offset.Y;

                var bmp = _container.Images[imgIndex];
                var imgW = (int)bmp.ImageWidth;
                var imgH = (int)bmp.ImageHeight;

                if (itemsCtrl.HorizontalAlignment == HorizontalAlignment.Stretch)
                {
                    // Ratio of bitmap pixels to displayed units, measured between the first and
                    // last pixel. For example, a 1920-wide bitmap shown 961 units wide gives 1919
                    // / 960, about 2. Without stretching the ratio stays 1.
                    XCoeff = (imgW - 1) / (image.ActualWidth - 1); // коэффициент коррекции
                }

                if (itemsCtrl.VerticalAlignment == VerticalAlignment.Stretch)
                {
                    YCoeff = (imgH - 1) / (image.ActualHeight - 1); // коэффициент коррекции
                }

                // Dividing by the scale factor turns bitmap pixels per window unit into bitmap
                // pixels per device pixel, so a ratio of 2 with a factor of 1.25 becomes 1.6. This
                // runs on both axes even when only one was stretched.
                XCoeff /= _scaleFactorX;
                YCoeff /= _scaleFactorY;
            }
            catch (Exception exception)
            {
                // Any failure is logged and leaves whatever values were already set before it.
                Logger.Error($"{ClsName}.Correct", exception);
            }
        }


        /// <summary>
        /// Определение индекса изображения под курсором
        /// </summary>
        public void ResolveImageIndex()
        {
            // Stays -1 when the list is absent, when no image has the mouse over it, or when the
            // search stops early.
            var index = -1;
            var itemsCtrl = (ItemsControl)_container.OwnerWindow.FindName("ImageItemsControl");
            if (itemsCtrl != null)
            {
                for (var i = 0; i < _container.Images.Count; i++)
                {
                    var childCp = (ContentPresenter)itemsCtrl.ItemContainerGenerator.ContainerFromIndex(i);
                    if (childCp == null)
                    {
                        // The search ends at the first item without a realized container or image,
                        // so later images are never checked.
                        break;
                    }
                    var image = (Image)childCp.ContentTemplate.FindName("mainImage", childCp);
                    if (image == null)
                    {
                        break;
                    }
                    // Relies on the WPF hit state, so it reflects the last mouse input the window
                    // received rather than a given point.
                    if (image.IsMouseOver)
                    {
                        index = i;
                        break;
                    }
                }
            }

            _container.ImageIndexWithMouse = index;
        }

        /// <summary>
        /// Определение индекса изображения, содержащего точку экрана
        /// </summary>
        public void ResolveImageIndex(Point screenPoint)
        {
            var index = -1;
            var itemsCtrl = (ItemsControl)_container.OwnerWindow.FindName("ImageItemsControl");
            if (itemsCtrl != null)
            {
                for (var i = 0; i < _container.Images.Count; i++)
                {
                    var childCp = (ContentPresenter)itemsCtrl.ItemContainerGenerator.ContainerFromIndex(i);
                    if (childCp == null)
                    {
                        break;
                    }
                    var image = (Image)childCp.ContentTemplate.FindName("mainImage", childCp);
                    if (image == null)
                    {
                        break;
                    }

                    // The opposite corners are taken in screen pixels. A Rect built from two
                    // points orders them itself, and Contains counts points on the edges as
                    // inside.
                    var topLeft = image.PointToScreen(new Point(0, 0));
                    var bottomRight = image.PointToScreen(new Point(image.ActualWidth, image.ActualHeight));

                    var rec = new Rect(topLeft, bottomRight);

                    if (rec.Contains(screenPoint))
                    {
                        index = i;
                        break;
                    }
                }
            }

            // Overwrites the shared index even when nothing matched, so an earlier index does not
            // linger.
            _container.ImageIndexWithMouse = index;
        }
    }
}
