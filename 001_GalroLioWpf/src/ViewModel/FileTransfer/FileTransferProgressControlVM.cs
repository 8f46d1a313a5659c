/*
 * View model for a topmost, non-resizable progress dialog for one transfer task. Init marks the
 * model initialized and copies task data through Update. Update may be called repeatedly: it
 * refreshes the item count and progress each time, but fills the destination directory and the
 * "copying from" text only once, from the first item. The cancel button invokes the CancelTransfer
 * delegate if one is assigned.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using GalroLio.FileTransfer;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class FileTransferProgressControlVM : DialogWindowVM
    {
        private const string ClsName = "FileTransferProgressVM";
        public delegate void CancelTransferDelegate();
        /// <summary>
        /// Assigned by the caller. While it is null, the cancel button does nothing.
        /// </summary>
        public CancelTransferDelegate CancelTransfer;
        private bool _initialized;
        private string _copyingFilesText;
        private string _dstDirectory;
        private int _filesCount;
        private string _filesCountText;
        private int _progress;

        #region Overrides
        public override ResizeMode ResizeMode => ResizeMode.NoResize;
        public override bool Topmost => true;
        public override Visibility BottomPanelVisibility => Visibility.Visible;
        public override Visibility CancelButtonVisibility => Visibility.Visible;
        public override string CancelButtonText => Resources.btnCancel_Text;

        #endregion Overrides

        public FileTransferProgressControlVM()
        {
            CancelButtonCommand = new CustomCommand(o => { CancelTransfer?.Invoke(); });
        }

        public void Init(TransferTaskInfo transferTask)
        {
            // The flag is set before Update runs, so it is already true even if Update throws.
            _initialized = true;
            Update(transferTask);
        }

        public bool Initialized => _initialized;

        public string CopyingFilesText
        {
            get => _copyingFilesText;
            set
            {
                _copyingFilesText = value;
                OnPropertyChanged(nameof(CopyingFilesText));
            }
        }

        public string DstDirectory
        {
            get => _dstDirectory;
            set
            {
                _dstDirectory = value;
                OnPropertyChanged(nameof(DstDirectory));
            }
        }

        public int FilesCount
        {
            get => _filesCount;
            set
            {
                _filesCount = value;
                OnPropertyChanged(nameof(FilesCount));
                // Changing the count also rebuilds FilesCountText from strItemsCount.
                FilesCountText = string.Format(Resources.strItemsCount, _filesCount);
            }
        }

        public string FilesCountText
        {
            get => _filesCountText;
            set
            {
                _filesCountText = value;
                OnPropertyChanged(nameof(FilesCountText));
            }
        }

        public int Progress
        {
            get => _progress;
            set
            {
                // Progress never goes down here: 40 followed by 20 keeps 40, and 40 followed by
                // 100 shows 100. Nothing in this class lowers it again.
                if (value >= _progress) // We might get 0 on second anonymous call, but we need 100
                {
                    _progress = value;
                    OnPropertyChanged(nameof(Progress));
                }
            }
        }

        public void Update(TransferTaskInfo transferTask)
        {
            // An empty task sets the count to 0 and leaves both texts unchanged.
            FilesCount = transferTask.Items.Count;

            if (FilesCount > 0)
            {
                var first = transferTask.Items[0];
                if (string.IsNullOrEmpty(DstDirectory))
                {
                    // The destination is the directory part of the first item's full name, so
                    // C:\Dl\a.txt gives C:\Dl.
                    DstDirectory = Path.GetDirectoryName(first.FullName);
                }

                if (string.IsNullOrEmpty(CopyingFilesText))
                {
                    // The source text uses the first item's RemoteUserInfo.
                    CopyingFilesText = string.Format(Resources.strCopyingFilesFrom,
                        first.RemoteUserInfo);
                }
            }

            Progress = transferTask.Progress;
        }
    }
}
