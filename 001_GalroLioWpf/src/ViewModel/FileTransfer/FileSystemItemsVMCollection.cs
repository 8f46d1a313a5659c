/*
 * Observable list of FileSystemItem objects, so bound views get notified of adds and removes.
 */
using System.Collections.ObjectModel;
using GalroLio.FileTransfer;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    #region FileSystemItemsVMCollection

    public class FileSystemItemsVMCollection : ObservableCollection<FileSystemItem>
    {

    }

    #endregion FileSystemItemsVMCollection

}
