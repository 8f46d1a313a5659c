/*
 * Observable list of TransferFileItem objects, so bound views get notified of adds and removes.
 */
using System.Collections.ObjectModel;
using GalroLio.FileTransfer;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    #region FileTransferItemsVMCollection

    public class FileTransferItemsVMCollection : ObservableCollection<TransferFileItem>
    {
    }

    #endregion FileTransferItemsVMCollection
}
