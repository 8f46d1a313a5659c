using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using TorbeRo.Shared;
using TorbeRo.Shared.WPF;
using GalroLio;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.FileTransfer;
using GalroLio.Wpf.Controls.FileTransfer;
using GalroLio.Wpf.ViewModel;
using GalroLio.Wpf.ViewModel.FileTransfer;

namespace GalroLio.Wpf
{
    /// <summary>
    /// Technician-side file transfer UI. It opens the transfer dialog, relays directory listings
    /// and item events to the dialog's view model, and remembers the last used folders for each
    /// remote computer.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class FileTransferUiClient : FileTransferUiBase, IFileTransferControlsEventsHandler, INotifyPropertyChanged
    {
        private const string ClsName = "FileTransferClientUi";
        private IFileTransferControl _fileTransferControl;
        private readonly IFileTransferUiClientEventsHandler _owner;
        private BaseDialog _extendedDialog;

        #region Props

        public ICommand FileTransferCommand { get; protected set; }
        public FileTransferItemsVMCollection FileTransferItems { get; private set; }
        private readonly object _itemsQueueLocker = new object();
        private readonly Queue<TransferFileItem> _itemsQueue = new Queue<TransferFileItem>();

        #endregion

        public FileTransferUiClient(IFileTransferUiClientEventsHandler owner)
        {
            this._owner = owner;
            this.FileTransferCommand = new CustomCommand(this.OpenFileTransferDialog);
            this.FileTransferItems = new FileTransferItemsVMCollection();
        }

        protected override IFileTransferUiEventsHandlerBase GetOwner()
        {
            return this._owner;
        }

        public void SetFileTransferControl(IFileTransferControl fileTransferControl)
        {
            this._fileTransferControl = fileTransferControl;
            this._fileTransferControl.SetEventsHandler(this);
        }

        protected override IFileTransferControlBase GetFileTransferControl()
        {
            return this._fileTransferControl;
        }

        /// <summary>
        /// Printing on the remote side is offered for managed connections, when a debug config flag
        /// is set, or in the designer.
        /// </summary>
        public bool IsRemotePrintSupported => this._owner.IsManagedConnection() || RaConfig.Instance.DebugOpenManagedFunctions || RaConfigStatic.IsDesignTime();
        public bool IsRemoteCreateDeleteItemsSupported => true;

        /// <summary>
        /// Raised again when the connection starts so that bindings reread the remote version.
        /// </summary>
        public void OnOutgoingConnectionStarted()
        {
            this.OnPropertyChanged("SupportedByOtherSide");
            this.OnPropertyChanged("NotSupportedByOtherSide");
        }
        public bool SupportedByOtherSide => this._owner.GetRemoteVersion(this.ClientId).Supports(VersionFeatures.FileTransferManagement);
        public bool NotSupportedByOtherSide => !this.SupportedByOtherSide;

        private void OpenFileTransferDialog(object emptyObject)
        {
            // The transfer dialog needs full control. Otherwise only an informational message is
            // shown.
            if (this._owner.IsControlEnabled || RaConfigStatic.IsDesignTime())
                OpenExtendedDialog();
            else
                DialogWindowVM.ShowMessageBoxAsDialog(new MessageBoxParameters() { MessageText = Properties.Resources.strFileTransferRequiresFullControl, MessageBoxImage = MessageBoxImage.Information});
        }
        private void OpenExtendedDialog()
        {
            // The dialog field is passed by ref and stays null if no dialog was shown, so Init
            // runs only on a real dialog.
            this.ShowSpecificDialog(ref this._extendedDialog, new FileTransferExtendedControl(), true, OnExtendedDialogClosed);
            if (this._extendedDialog != null)
            {
                // Remote folders are stored under the remote computer id, and local folders under
                // the fixed key "Local".
                string remoteLastDir = RaConfig.Instance.FileTransferConfig.LastDirectories.GetDirectory(this._owner.GetRemoteComputerId());
                string localLastDir = RaConfig.Instance.FileTransferConfig.LastDirectories.GetDirectory("Local");
                this.GetExtendedControlVm().Init(this._owner.GetRemoteComputerName(), this.FileTransferItems, this, remoteLastDir, localLastDir);
            }
        }
        /// <summary>
        /// Saves the folders the dialog ended on, so the next dialog for this computer opens there.
        /// </summary>
        private void OnExtendedDialogClosed(object sender, EventArgs e)
        {
            if (this._extendedDialog != null)
            {
                var vm = this.GetExtendedControlVm();
                if (vm != null)
                {
                    vm.GetLastDirectories(out string remoteLastDir, out string localLastDir);
                    RaConfig.Instance.FileTransferConfig.LastDirectories.Update(new RaFileTransferDirectory(this._owner.GetRemoteComputerId(), remoteLastDir));
                    RaConfig.Instance.FileTransferConfig.LastDirectories.Update(new RaFileTransferDirectory("Local", localLastDir));
                    RaConfig.Instance.Save();
                }
            }
        }

        private FileTransferExtendedControlVM GetExtendedControlVm()
        {
            // The dialog's DataContext must be a FileTransferExtendedControlVM, or this cast
            // throws.
            return (FileTransferExtendedControlVM)this._extendedDialog.UserControl.DataContext;
        }

        protected override void CloseDialogs()
        {
            this.CloseProgressDialogs();
            this.CloseSpecificDialog(ref this._extendedDialog);
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public override void OnDirectoryList(string directoryName, Guid knownFolderId, FileTransferEnums.ErrorCode errorCode, string errorDescription, List<FileSystemItem> fileSystemItems)
        {
            // Listings that arrive while no dialog is loaded are dropped. The rest are moved onto
            // the UI thread.
            if (this._extendedDialog != null && this._extendedDialog.IsWindowLoaded)
            {
                WpfHelper.InvokeMethod(delegate()
                {
                    var vm = this.GetExtendedControlVm();
                    vm?.OnDirectoryList(true, directoryName, knownFolderId, errorCode, errorDescription, fileSystemItems);
                });
            }
        }

        private readonly object _itemsProcessingThreadLocker = new object();
        private Thread _itemsProcessingThread;
        private readonly ManualResetEvent _itemProcessedEvent = new ManualResetEvent(false);

        /// <summary>
        /// Worker that drains the queue one item at a time. Each item is applied on the UI thread,
        /// and the worker blocks until that is done, so the collection changes in queue order. The
        /// thread ends once the queue is empty, and OnFileItemEvent starts a new one.
        /// </summary>
        private void ItemsProcessingThreadProc()
        {
            try
            {
                while (true)
                {
                    TransferFileItem transferFileItem = null;
                    // The lock covers only the dequeue, so events can keep queueing while the UI
                    // work runs.
                    lock (this._itemsProcessingThreadLocker)
                    {
                        lock (this._itemsQueueLocker)
                        {
                            if (this._itemsQueue.Count > 0)
                                transferFileItem = this._itemsQueue.Dequeue();
                        }
                        if (transferFileItem == null)
                            this._itemsProcessingThread = null;
                    }
                    if (transferFileItem == null)
                        break;
                    // Reset before dispatching, so the WaitOne below cannot return on the previous
                    // item's Set.
                    this._itemProcessedEvent.Reset();
                    WpfHelper.InvokeMethod(delegate ()
                    {
                        this.SendIsInProgress = this._fileTransferControl.SendInProgress;
                        this.SendProgress = this._fileTransferControl.SendProgress;
                        this.ActiveSendDataLength = this._fileTransferControl.ActiveSendDataLength;
                        this.ReceiveIsInProgress = this._fileTransferControl.ReceiveInProgress;
                        this.ReceiveProgress = this._fileTransferControl.ReceiveProgress;
                        this.ActiveReceiveDataLength = this._fileTransferControl.ActiveReceiveDataLength;
                        this.IsInProgress = this._fileTransferControl.InProgress;

                        bool processed = false;
                        // Active or pending items are added once, matched by Id.
                        if (transferFileItem.InProgress || transferFileItem.State == FileTransferEnums.ItemState.Pending)
                        {
                            if (this.FileTransferItems.All(item => item.Id != transferFileItem.Id))
                            {
                                this.FileTransferItems.Add(transferFileItem);
                            }
                        }
                        else if (transferFileItem.State == FileTransferEnums.ItemState.Completed)
                        {
                            var item = this.FileTransferItems.FirstOrDefault(i => i.Id == transferFileItem.Id);
                            if (item != null)
                            {
                                this.OnFileTransferItemsChange(transferFileItem);
                                processed = true;
                                this.FileTransferItems.Remove(item);
                            }
                        }
                        // Any other state is only reported, and the item stays in the list.
                        if (!processed)
                        {
                            this.OnFileTransferItemsChange(transferFileItem);
                        }
                        this._itemProcessedEvent.Set();
                    });
                    this._itemProcessedEvent.WaitOne();
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.{nameof(this.ItemsProcessingThreadProc)}", ex);
            }
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public override void OnFileItemEvent(TransferFileItem transferFileItem)
        {
            // Incoming items first go through base handling and print handling, then are queued
            // like outgoing ones.
            if (transferFileItem.IsIncoming)
                this.ProcessIncomingItemEvent(transferFileItem);
            lock (this._itemsQueueLocker)
            {
                // An item that is already waiting is not queued again.
                if (!this._itemsQueue.Contains(transferFileItem))
                    this._itemsQueue.Enqueue(transferFileItem);
            }
            lock (this._itemsProcessingThreadLocker)
            {
                // Starts a worker if none exists or the last one has exited after emptying the
                // queue.
                if (this._itemsProcessingThread == null || !this._itemsProcessingThread.IsAlive)
                {
                    this._itemsProcessingThread = new Thread(ItemsProcessingThreadProc);
                    this._itemsProcessingThread.Start();
                }
            }
        }

        protected override void ProcessIncomingItemEvent(TransferFileItem transferFileItem)
        {
            try
            {
                base.ProcessIncomingItemEvent(transferFileItem);
                if (transferFileItem.RequestType == GalroLio.FileTransfer.FileSystemItemsRequest.RequestType.PrintFile)
                    this.ProcessPrintItemEvent(transferFileItem);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.{nameof(this.ProcessIncomingItemEvent)}", ex);
            }
        }

        private void ProcessPrintItemEvent(TransferFileItem transferFileItem)
        {
            // Printing starts only once the file has fully arrived.
            if (transferFileItem.State == FileTransferEnums.ItemState.Completed) 
            {
                this.PrintFile(transferFileItem);
            }
        }
        
        public bool SendIsInProgress { get; private set; }
        public int SendProgress { get; private set; }
        public ulong ActiveSendDataLength { get; private set; }
        public bool ReceiveIsInProgress { get; private set; }
        public int ReceiveProgress { get; private set; }
        public ulong ActiveReceiveDataLength { get; private set; }
        private bool _isInProgress;
        public bool IsInProgress
        {
            get => this._isInProgress;
            private set
            {
                if (this._isInProgress != value)
                {
                    this._isInProgress = value;
                    this.OnPropertyChanged("IsInProgress");
                    // IsFileTransferCompleted is null until the first change, then always the
                    // opposite of IsInProgress.
                    this.IsFileTransferCompleted = !this._isInProgress;
                }
            }
        }

        public bool? _isFileTransferCompleted;
        public bool? IsFileTransferCompleted
        {
            get => this._isFileTransferCompleted;
            set {
                this._isFileTransferCompleted = value;
                this.OnPropertyChanged("IsFileTransferCompleted");
            }
        }
        /// <summary>
        /// A null argument means the list changed as a whole, not a single item.
        /// </summary>
        private void OnFileTransferItemsChange(TransferFileItem changedTransferFileItem = null)
        {
            if (this._extendedDialog != null && this._extendedDialog.IsWindowLoaded)
            {
                var vm = this.GetExtendedControlVm();
                vm?.OnItemsChange(changedTransferFileItem);
            }
        }

        /// <summary>
        /// Remote listings are answered later through OnDirectoryList. Local listings are built
        /// here synchronously, with device id 0, and passed on with isRemote false.
        /// </summary>
        public void ListDirectory(bool isRemote, ListDirectoryRequest request)
        {
            if (isRemote)
                this._fileTransferControl.ListDirectory(request);
            else
            {
                var directoryHelper = new DirectoryHelper(new FileSystemAccessor());
                FileTransferEnums.ErrorCode errorCode = directoryHelper.OnListDirectoryRequest(clientDeviceId: 0, request, out List<FileSystemItem> directoryList, out string errorDescription);
                var vm = this.GetExtendedControlVm();
                vm?.OnDirectoryList(false, request.DirectoryName, request.KnownFolderId, errorCode, errorDescription, directoryList);
            }
        }

        public void CancelItem(Guid itemId)
        {
            try
            {
                // Cancels just the one item, by id.
                this._fileTransferControl.CancelFileTransfer(null, [itemId]);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.{nameof(this.CancelItem)}", ex);
            }
        }

        /// <summary>
        /// Removes every item that is not in progress, then refreshes the whole view. The items are
        /// copied first because removing while enumerating the collection would throw.
        /// </summary>
        public void HideInactive()
        {
            try
            {
                var itemsToRemove = new List<TransferFileItem>();
                itemsToRemove.AddRange(this.FileTransferItems.Where(item => !item.InProgress));
                foreach (var item in itemsToRemove)
                    this.FileTransferItems.Remove(item);
                this.OnFileTransferItemsChange();
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.{nameof(this.HideInactive)}", ex);
            }
        }

        /// <summary>
        /// Print requests always target the temporary print directory. A download is forwarded to
        /// the other side, and any error comes back later through OnFileTransferSendRequestError,
        /// so the error returned here is null. An upload is marked as local so its errors stay
        /// here.
        /// </summary>
        public void ProcessFileTransferRequest(bool isDownload, FileSystemItemsRequest request, out string error)
        {
            if (request.Type == FileSystemItemsRequest.RequestType.PrintFile)
            {
                request.DstDirectory = GalroLio.FileTransfer.FileTransfer.GetTempPrintDirectory(true);
            }
            if (isDownload)
            {
                this._owner.SendFileTransferSendRequest(request);
                error = null;
                return;
            }
            request.IsGeneratedLocally = true;
            this.SendByRequest(request, out error);
        }

        public void SendByRequest(FileSystemItemsRequest request, out string error)
        {
            this._fileTransferControl.SendByRequest(request, out error);
            // Errors for requests that came from the other side are sent back to it.
            if (!String.IsNullOrEmpty(error) && !request.IsGeneratedLocally)
            {
                this._owner.SendFileTransferSendRequestError(error);
            }
        }

        [System.Reflection.Obfuscation(Exclude = false)]
        public override void OnFileTransferSendRequestError(string clientId, string error)
        {
            // Errors meant for another client are ignored. Ids are compared without regard to
            // case.
            if (!clientId.Equals(this.ClientId, StringComparison.CurrentCultureIgnoreCase))
                return;
            WpfHelper.InvokeMethod(delegate()
            {
                DialogWindowVM dialogVm = null;
                try
                {
                    if (this._extendedDialog != null)
                    {
                        dialogVm = this.GetExtendedControlVm();
                    }
                }catch{}
                MessageBoxParameters messageBoxParameters = new MessageBoxParameters
                {
                    MessageText = error,
                    MessageBoxImage = MessageBoxImage.Error
                };
                if (dialogVm != null)
                {
                    // Restores the normal cursor, which may still show a busy state while the
                    // message is up.
                    dialogVm.OwnerWindow.Cursor = Cursors.Arrow;
                    dialogVm.ShowMessageBox(messageBoxParameters);
                }
                else
                {
                    DialogWindowVM.ShowMessageBoxAsDialog(messageBoxParameters);
                }
            }, false);
        }

        private void PrintFile(TransferFileItem transferFileItem)
        {
            WpfHelper.InvokeMethod(delegate()
            {
                try
                {
                    #pragma warning disable CA1416
                    var fileTypeInfo = CommonOsObjects.FileSystem.TypeResolver.ResolveFile(transferFileItem.Name);
                    // Files of unknown or unprintable type are skipped without any message.
                    if (fileTypeInfo == null || !fileTypeInfo.IsPrintable)
                        return;
                    // The "print" verb works only with UseShellExecute set to true.
                    var processStartInfo = new ProcessStartInfo { FileName = transferFileItem.FullName, Verb = "print", UseShellExecute = true};
                    Process.Start(processStartInfo);
                    #pragma warning restore CA1416
                }
                catch (InvalidOperationException)
                {
                    //ignore
                }
                catch (Exception ex)
                {
                    Logger.Error($"{ClsName}.{nameof(this.PrintFile)}", ex);
                    this.ShowError(this._owner.GetOwnerWindowVm(), ex.Message);
                }
            }); 
        }

        #region Show Messages

        private void ShowWarning(DialogWindowVM dialogWindowVm, string text)
        {
            this.ShowMessage(dialogWindowVm, text, MessageBoxImage.Warning);
        }

        private void ShowError(DialogWindowVM dialogWindowVm, string text)
        {
            this.ShowMessage(dialogWindowVm, text, MessageBoxImage.Error);
        }

        private void ShowMessage(DialogWindowVM dialogWindowVm, string text, MessageBoxImage messageBoxImage)
        {
            // Nothing is shown for empty text or when no window view model is given.
            if (String.IsNullOrEmpty(text))
                return;
            if (dialogWindowVm != null)
            {
                dialogWindowVm.ShowMessageBox(new MessageBoxParameters {MessageText = text, MessageBoxButton = MessageBoxButton.OK, MessageBoxImage = messageBoxImage, OwnerWindow = dialogWindowVm.OwnerWindow});
            }
        }

        #endregion

        #region Property Changed

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
