/*
 * Last recorded progress and in-progress flag for one transfer item.
 */
namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    public class TransferFileItemState
    {
        public int Progress;
        public bool InProgress;
    }
}
