// Stand-in for GalroLio.WinApi.WinScreenSnapshot, the app's GDI capture of a monitor, which is not
// in the sources: Windows Forms' screen bounds and GDI+'s copy from the screen do the same; the
// picture is taken at full size and quality.
using System.Drawing;
using System.Windows.Forms;
using GalroLio.Common;

namespace GalroLio.WinApi
{
    public class WinScreenSnapshot
    {
        private readonly int _monitorIndex;
        private Bitmap _image;

        /// <summary>
        /// area: a part of the monitor (null: all of it); limitSize: not taken here.
        /// </summary>
        public WinScreenSnapshot(int monitorIndex, BitmapQualityMode quality, BitmapSizeMode size, Rectangle? area, Size? limitSize)
        {
            _monitorIndex = monitorIndex;
            Area = area;
        }

        public Rectangle? Area { get; }

        /// <summary>
        /// Takes the picture of the monitor (of the window when one is given: its area).
        /// </summary>
        public void Create(Rectangle? window)
        {
            var screens = Screen.AllScreens;
            var bounds = screens[_monitorIndex < screens.Length ? _monitorIndex : 0].Bounds;
            var area = window ?? Area ?? bounds;
            _image = new Bitmap(area.Width, area.Height);
            using var graphics = Graphics.FromImage(_image);
            graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
        }

        public Image GetActualImage() => _image;

        /// <summary>
        /// The picture stays with whoever took it from GetActualImage.
        /// </summary>
        public void Terminate() => _image = null;
    }
}
