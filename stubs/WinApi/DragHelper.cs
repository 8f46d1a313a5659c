// Stand-in for GalroLio.WinApi.DragHelper, the app's preparation of a file drag out of the viewer
// with the shell's drag image (IDragSourceHelper), which is not in the sources. It gives the WPF
// drag data of the file; the drag image is the shell's and is left out. GetDisplayedFileBitmap gives
// the file's associated icon, which the shell would show.
using System.Drawing;
using System.IO;
using System.Windows;
using GalroLio.Common;

namespace GalroLio.WinApi
{
    public static class DragHelper
    {
        /// <summary>
        /// Null when there is no file to drag.
        /// </summary>
        public static DataObject FileDragPrepare(string file, Bitmap image)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return null;
            var data = new DataObject();
            data.SetFileDropList(new System.Collections.Specialized.StringCollection { file });
            return data;
        }

        public static Bitmap GetDisplayedFileBitmap(this DragDropFiles files) =>
            string.IsNullOrEmpty(files.TempFile) || !File.Exists(files.TempFile) ? null : Icon.ExtractAssociatedIcon(files.TempFile)?.ToBitmap();
    }
}
