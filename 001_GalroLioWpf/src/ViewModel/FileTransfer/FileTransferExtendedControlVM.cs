using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.FileTransfer;
using GalroLio.Wpf.Controls;
using GalroLio.Wpf.Controls.FileTransfer;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using Point = System.Windows.Point;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class FileTransferExtendedControlVM : DialogWindowVM, IModalControls, IFileTransferControlsEventsHandler
    {
        private const string ClsName = "FileTransferExtendedControlVM";
        private IFileTransferControlsEventsHandler _eventsHandler;
        private FileSystemItemsControlVM _fsiLocalControlVm;
        private FileSystemItemsControlVM _fsiRemoteControlVm;
        private string _remoteComputerText;
        private FileTransferProgressStatsVM _localStatsVm;
        private FileTransferProgressStatsVM _remoteStatsVm;
        private ModalControlsVM _modalControls;
        private Timer _processRequestTimer;

        #region Commands

        public ICommand ShowErrorResultCommand { get; set; }

        #endregion Commands

        #region Overrides

        public override string WindowConfigName => "FileTransferExtendedWindow";
        public override int DefaultWidth => 900;
        public override int DefaultHeight => 370;
        public override double MinWidth => 650;
        public override double MinHeight => 370;
        public override ResizeMode ResizeMode => ResizeMode.CanResize;
        public override bool IsFullScreen => true;
        public override bool SaveWindowLocation => true;
        public override string Title => Resources.strFileTransferManagerDialog_Title;
        public override Visibility MinimizeButtonVisibility => Visibility.Visible;
        public override Visibility MaximizeButtonVisibility => Visibility.Visible;
        public override ScrollBarVisibility VerticalScrollBarVisibility => ScrollBarVisibility.Disabled;
        public override Visibility CancelButtonVisibility => Visibility.Visible;

        #endregion Overrides

        public FileTransferExtendedControlVM()
        {
            ControlMargin = new Thickness(0);
            // The dialog acts as its own owner window view model.
            base.OwnerWindowVM = this;
            CancelButtonCommand = new CustomCommand((emptyObject) =>
            {
                OwnerWindow.Close();
            });
            ShowErrorResultCommand = new CustomCommand(ShowErrorResult);
        }

        /// <summary>
        /// Looks up the hosted control by the name "contentControl". The remote pane is initialised
        /// with isRemote true and the local pane with false. Any failure is only logged, which can
        /// leave a pane field null.
        /// </summary>
        public void Init(string remoteComputerName, FileTransferItemsVMCollection fileTransferItems, IFileTransferControlsEventsHandler eventsHandler, 
            string defaultRemoteDirectory, string defaultLocalDirectory)
        {
            try
            {
                _eventsHandler = eventsHandler;
                var control = ((ModalControl)OwnerWindow.FindName("contentControl")).UserControl as FileTransferExtendedControl;

                var fileSystemControl = control.remoteFileSystemItems;
                _fsiRemoteControlVm = (FileSystemItemsControlVM)fileSystemControl.DataContext;
                _fsiRemoteControlVm.Init(this, fileTransferItems, this, true, remoteComputerName, defaultRemoteDirectory, true);

                fileSystemControl = control.localFileSystemItems;
                _fsiLocalControlVm = (FileSystemItemsControlVM)fileSystemControl.DataContext;
                _fsiLocalControlVm.Init(this, fileTransferItems, this, false, Resources.strThisPC, defaultLocalDirectory, true);
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".Init", ex);
            }
        }

        public void GetLastDirectories(out string remoteDirectory, out string localDirectory)
        {
            remoteDirectory = _fsiRemoteControlVm.CurrentDirectory;
            localDirectory = _fsiLocalControlVm.CurrentDirectory;
        }

        /// <summary>
        /// A listing that arrives before Init has set the target pane is dropped.
        /// </summary>
        public void OnDirectoryList(bool isRemote, string directoryName, Guid knownFolderId, FileTransferEnums.ErrorCode errorCode, string errorDescription, List<FileSystemItem> fileSystemItems)
        {
            if (isRemote)
            {
                if (_fsiRemoteControlVm == null)
                {
                    return;
                }

                _fsiRemoteControlVm.OnDirectoryList(directoryName, knownFolderId, errorCode, errorDescription, fileSystemItems);
            }
            else
            {
                if (_fsiLocalControlVm == null)
                {
                    return;
                }

                _fsiLocalControlVm.OnDirectoryList(directoryName, knownFolderId, errorCode, errorDescription, fileSystemItems);
            }
        }

        /// <summary>
        /// Always restores the arrow cursor set by ProcessFileTransferRequest, even when no item is
        /// passed.
        /// </summary>
        public void OnItemsChange(TransferFileItem changedItem = null)
        {
            try
            {
                OwnerWindow.Cursor = Cursors.Arrow;
                if (changedItem == null)
                {
                    return;
                }

                // Incoming items are downloads. They are counted in RemoteStatsVm (built with
                // isDownload true), and the local pane is their destination.
                var stats = changedItem.IsIncoming ? _remoteStatsVm : _localStatsVm;
                var browsingControl = changedItem.IsIncoming ? _fsiLocalControlVm : _fsiRemoteControlVm;
                stats.DataArrived = true;
                switch (changedItem.State)
                {
                    case FileTransferEnums.ItemState.InProgress:
                    case FileTransferEnums.ItemState.Completed:
                        {
                            stats.CurrentFileName = changedItem.OriginalName;
                            // Only a finished item is counted. AddFile ignores repeated ids, so
                            // repeated Completed notices don't double the byte total.
                            if (!changedItem.InProgress)
                            {
                                stats.AddFile(changedItem.Id, (ulong)changedItem.Length);
                            }
                            // Zero parts completed shows the estimating text. Otherwise both part
                            // counts are formatted, e.g. 3 and 10.
                            stats.CurrentFileProgress = changedItem.PartsCompleted == 0 ? Resources.strEstimatingFileSize : 
                                string.Format(Resources.strProgressInParts, changedItem.PartsCompleted, changedItem.PartsCount);
                            break;
                        }
                    case FileTransferEnums.ItemState.Failed:
                        {
                            stats.AddError(changedItem.Id, changedItem.OriginalName + " - " + changedItem.ErrorDescription);
                            break;
                        }
                }

                // Totals and progress come from the outer handler, not from the single item.
                if (changedItem.IsIncoming)
                {
                    stats.InProgress = _eventsHandler.ReceiveIsInProgress;
                    stats.TotalBytes = _eventsHandler.ActiveReceiveDataLength;
                    stats.Progress = _eventsHandler.ReceiveProgress;
                }
                else
                {
                    stats.InProgress = _eventsHandler.SendIsInProgress;
                    stats.TotalBytes = _eventsHandler.ActiveSendDataLength;
                    stats.Progress = _eventsHandler.SendProgress;
                }

                // The pane is told only once both the item and its whole task have finished.
                if (!changedItem.InProgress && !changedItem.Task.InProgress)
                {
                    browsingControl.OnTaskCompleted(changedItem.Task);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".OnItemsChange", ex);
            }
        }

        public string RemoteComputerText
        {
            get => _remoteComputerText;
            set
            {
                _remoteComputerText = value;
                OnPropertyChanged(nameof(RemoteComputerText));
            }
        }

        /// <summary>
        /// Created on first access. Cancelling the upload stats calls CancelAll(true); the download
        /// stats call CancelAll(false).
        /// </summary>
        public FileTransferProgressStatsVM LocalStatsVm
        {
            get
            {
                if (_localStatsVm == null)
                {
                    _localStatsVm = new FileTransferProgressStatsVM(false, () =>
                    {
                        CancelAll(true);
                    });
                }
                return _localStatsVm;
            }
        }

        public FileTransferProgressStatsVM RemoteStatsVm
        {
            get
            {
                if (_remoteStatsVm == null)
                {
                    _remoteStatsVm = new FileTransferProgressStatsVM(true, () =>
                    {
                        CancelAll(false);
                    });
                }
                return _remoteStatsVm;
            }
        }

        public ModalControlsVM ModalControls
        {
            get
            {
                if (_modalControls == null)
                {
                    _modalControls = new ModalControlsVM { DialogWindowVM = this };
                }
                return _modalControls;
            }
        }

        /// <summary>
        /// The command parameter must be a stats view model; anything else is ignored. Errors are
        /// shown one per line.
        /// </summary>
        private void ShowErrorResult(object source)
        {
            try
            {
                var stats = source as FileTransferProgressStatsVM;
                if (stats == null)
                {
                    return;
                }

                var viewControl = new ViewTextControl();
                var vm = (ViewTextControlVM)viewControl.DataContext;
                vm.Text = string.Join("\n", stats.ErrorsList.Values);

                var dialog = new BaseDialog();
                dialog.UserControl = viewControl;

                dialog.Title = stats.IsDownload ? Resources.strFileTransferDownloadErrorList : Resources.strFileTransferUploadErrorList;
                dialog.Owner = OwnerWindow;
                // Removes the locally set SizeToContent, so the dialog does not size itself to the
                // text.
                dialog.ClearValue(Window.SizeToContentProperty);
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".ShowErrorResult", ex);
            }
        }

        /// <summary>
        /// Destination is the current directory of the opposite pane: local for downloads, remote
        /// for uploads. Unless a single file is uploaded, that pane must allow creating folders.
        /// </summary>
        public void ProcessFileTransferRequest(bool isDownload, FileSystemItemsRequest request, out string error)
        {
            // If upload single file, do not check if create-delete enabled (can upload to read-only folder)
            if (request.Type != FileSystemItemsRequest.RequestType.FsiFiles)
            {
                if (isDownload ? !_fsiLocalControlVm.CreateNewFolderEnabled : !_fsiRemoteControlVm.CreateNewFolderEnabled)
                {
                    error = Resources.strFileTransferInvalidDstDirectory;
                    return;
                }
            }

            request.DstDirectory = isDownload ? _fsiLocalControlVm.CurrentDirectory : _fsiRemoteControlVm.CurrentDirectory;
            (isDownload ? RemoteStatsVm : LocalStatsVm).OnStart();
            OwnerWindow.Cursor = Cursors.Wait;
            error = null;
            // A one-shot timer (Timeout.Infinite period) sends the request 500 ms later on another
            // thread. This method therefore always returns error null with the wait cursor shown.
            // The timer disposes itself on its single tick.
            Timer timer = null;
            timer = new Timer(state =>
            {
                timer.Dispose();
                _eventsHandler.ProcessFileTransferRequest(isDownload, request, out var requestError);
                if (string.IsNullOrEmpty(requestError))
                {
                    return;
                }
                // A request error is shown later as a message box on the UI thread, which also
                // restores the cursor. On success the cursor is left to OnItemsChange.
                WpfHelper.InvokeMethod(() =>
                {
                    OwnerWindow.Cursor = Cursors.Arrow;
                    ShowMessageBox(new MessageBoxParameters
                    {
                        MessageText = requestError,
                        MessageBoxImage = MessageBoxImage.Error
                    });
                });
            }, null, 500, Timeout.Infinite);
            _processRequestTimer = timer;
        }

        public void ListDirectory(bool isRemote, ListDirectoryRequest request)
        {
            _eventsHandler.ListDirectory(isRemote, request);
        }

        public void CancelItem(Guid itemId)
        {
            _eventsHandler.CancelItem(itemId);
        }

        public void CancelAll(object sendButReceive)
        {
            _eventsHandler.CancelAll(sendButReceive);
        }

        public void HideInactive()
        {
            _eventsHandler.HideInactive();
        }

        public bool IsRemotePrintSupported => _eventsHandler.IsRemotePrintSupported;
        public bool IsRemoteCreateDeleteItemsSupported => _eventsHandler.IsRemoteCreateDeleteItemsSupported;
        public bool SendIsInProgress => _eventsHandler.SendIsInProgress;
        public int SendProgress => _eventsHandler.SendProgress;
        public ulong ActiveSendDataLength => _eventsHandler.ActiveSendDataLength;
        public bool ReceiveIsInProgress => _eventsHandler.ReceiveIsInProgress;
        public int ReceiveProgress => _eventsHandler.ReceiveProgress;
        public ulong ActiveReceiveDataLength => _eventsHandler.ActiveReceiveDataLength;
    }
}
