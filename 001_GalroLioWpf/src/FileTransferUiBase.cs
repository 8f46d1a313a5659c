/*
 * Turns file-transfer events into UI: it shows one progress dialog per transfer task and, when an
 * incoming clipboard transfer finishes, places or selects the pasted items on the desktop or in
 * Explorer. Item events enter through OnFileItemEvent or OnFileItemEventLite, reach
 * ProcessIncomingItemEvent, which keeps only clipboard requests, and then
 * ProcessClipboardItemEvent, which runs its work through WpfHelper.InvokeMethod. Progress dialogs
 * are kept in a dictionary keyed by task id under a lock, and each entry also serves as a monitor
 * so updates to one dialog do not overlap. Subclasses supply the owner, the transfer control and
 * the closing of their own dialogs.
 */
using TorbeRo.Shared;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using GalroLio.Common;
using GalroLio.CommonHelpers;
using GalroLio.FileTransfer;
using GalroLio.WinApi;
using GalroLio.Wpf.Controls.FileTransfer;
using GalroLio.Wpf.ViewModel.FileTransfer;

namespace GalroLio.Wpf
{
    [Obfuscation]
    public abstract class FileTransferUiBase : IFileTransferCoreOwnerEventsHandler, IFileTransferEventsHandler, IFileTransferSioOwnerEventsHandlerBase
    {
        private const string ClsName = nameof(FileTransferUiBase);
        /// <summary>
        /// Stays null until SetClientId first runs, and a null or empty value counts as having no
        /// earlier connection.
        /// </summary>
        protected string ClientId = null;

        protected abstract IFileTransferUiEventsHandlerBase GetOwner();
        protected abstract IFileTransferControlBase GetFileTransferControl();
        protected abstract void CloseDialogs();

        public void SetClientId(string clientId)
        {
            // Moving to a different client tears down the old connection's transfers and dialogs
            // before the new id is stored. The comparison ignores case, so "ABC" followed by "abc"
            // closes nothing, and the first assignment only stores the id.
            if (!string.IsNullOrEmpty(ClientId) && !ClientId.Equals(clientId, StringComparison.CurrentCultureIgnoreCase))
            {
                OnCloseConnection();
            }
            ClientId = clientId;
        }

        /// <summary>
        /// The dialog is passed by ref so the caller's field receives any newly created window. A
        /// loaded dialog is reused, and a null or unloaded one is replaced. Exceptions are only
        /// logged, so the field can stay null afterwards, which ShowProgress checks for.
        /// </summary>
        protected void ShowSpecificDialog(ref BaseDialog dialog, UserControl userControl, bool processTopmost = true, EventHandler closedEventHandler = null)
        {
            try
            {
                if (dialog == null || !dialog.IsWindowLoaded)
                {
                    dialog = new BaseDialog
                    {
                        UserControl = userControl,
                        ShowInTaskbar = true
                    };
                    dialog.UserControl.Margin = new System.Windows.Thickness(15);
                    dialog.UserControl.MaxWidth = double.PositiveInfinity;
                    // The closed handler is attached only when the window is created, so a reused
                    // dialog keeps the handler it was created with.
                    dialog.DialogWindowVM.Closed += closedEventHandler;
                    dialog.Show();
                }

                // A hidden existing dialog is shown again, and a visible but minimized one is
                // restored before it is activated.
                if (!dialog.IsVisible)
                {
                    dialog.Show();
                }
                else
                {
                    // if the window is minimized, restore it to normal
                    if (dialog.WindowState == System.Windows.WindowState.Minimized)
                    {
                        dialog.WindowState = System.Windows.WindowState.Normal;
                    }
                }

                dialog.Activate();

                if (processTopmost)
                {
                    bool isParentTopMost = false;
                    var parentWindow = this.GetOwner().GetOwnerWindowVm().OwnerWindow;
                    if (parentWindow != null)
                    {
                        isParentTopMost = parentWindow.Topmost;
                    }

                    // When processTopmost is set, the dialog becomes topmost if the parent window
                    // is topmost or the owner is full screen. ShowProgress passes false and skips
                    // this step.
                    dialog.Topmost = isParentTopMost || this.GetOwner().IsFullScreenWindow;
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.ShowSpecificDialog", ex);
            }
        }

        public void CancelAll() { CancelAll(null); }
        /// <summary>
        /// The argument is passed unchanged to CancelFileTransfer, and the parameterless overload
        /// passes null. This overload is also the cancel handler that the progress view model
        /// raises.
        /// </summary>
        public void CancelAll(object sendButReceive)
        {
            try
            {
                GetFileTransferControl().CancelFileTransfer(sendButReceive, null);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.CancelAll", ex);
            }
        }

        /// <summary>
        /// Nothing happens unless the subclass has a transfer control. Transfers are cancelled
        /// before the subclass closes its dialogs.
        /// </summary>
        public void OnCloseConnection()
        {
            if (this.GetFileTransferControl() != null)
            {
                CancelAll();
                CloseDialogs();
            }
        }

        /// <summary>
        /// IsCompleted is set once the task's dialog has been closed, so late progress events for
        /// that task are ignored instead of reopening a window.
        /// </summary>
        private class ProgressDialogData
        {
            public BaseDialog Dialog;
            public bool IsCompleted;
        }

        /// <summary>
        /// Holds one entry per task id. Completed entries stay until CloseProgressDialogs clears
        /// the dictionary, and that is what keeps late events from showing a new dialog.
        /// </summary>
        private readonly Dictionary<Guid, ProgressDialogData> _progressDialogs = new Dictionary<Guid, ProgressDialogData>();
        private readonly object _progressDialogsLocker = new object();

        private void ShowProgress(TransferTaskInfo transferTask, TransferFileItemInfo transferFileItem)
        {
            try
            {
                ProgressDialogData progressDialogData;

                lock (_progressDialogsLocker)
                {
                    // The dialog is created inside the dictionary lock, so two events for the same
                    // new task cannot both create one. If creation fails the dialog is null,
                    // nothing is stored and the next event tries again.
                    if (!_progressDialogs.TryGetValue(transferTask.Id, out progressDialogData))
                    {
                        progressDialogData = new ProgressDialogData();
                        this.ShowSpecificDialog(ref progressDialogData.Dialog, new FileTransferProgressControl(), false);
                        if (progressDialogData.Dialog == null)
                            return;
                        _progressDialogs.Add(transferTask.Id, progressDialogData);
                    }
                }

                bool lockTaken = false;
                try
                {
                    // While the task runs, TryEnter skips this update if another one holds the
                    // entry, which drops intermediate progress. Once the task has stopped, Enter
                    // waits, so the final state is always applied.
                    if (transferTask.InProgress)
                    {
                        lockTaken = Monitor.TryEnter(progressDialogData);
                    }
                    else
                    {
                        Monitor.Enter(progressDialogData);
                        lockTaken = true;
                    }

                    if (lockTaken)
                    {
                        // This check runs under the entry's monitor, after CloseProgressDialog may
                        // already have marked the entry.
                        if (progressDialogData.IsCompleted)
                            return;

                        FileTransferProgressControlVM vm = (FileTransferProgressControlVM)progressDialogData.Dialog.UserControl.DataContext;
                        // Init runs once per entry, so CancelAll is subscribed exactly once. Later
                        // events only refresh the view model.
                        if (vm.Initialized == false)
                        {
                            vm.Init(transferTask);
                            vm.CancelTransfer += new FileTransferProgressControlVM.CancelTransferDelegate(CancelAll);
                        }
                        else
                        {
                            vm.Update(transferTask);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(progressDialogData);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + $".ShowProgress({transferTask.Id})", ex);
            }
        }

        /// <summary>
        /// Guid.Empty closes every open progress dialog. Clearing the dictionary afterwards lets a
        /// task with a reused id get a fresh dialog.
        /// </summary>
        protected virtual void CloseProgressDialogs()
        {
            CloseProgressDialog(Guid.Empty);
            _progressDialogs.Clear();
        }

        private void CloseProgressDialog(Guid taskId)
        {
            // Only entries not yet completed are visited, so each dialog is closed at most once.
            foreach (var progressDialogDataKvp in _progressDialogs.Where(item2 => !item2.Value.IsCompleted).ToList())
            {
                if (taskId == progressDialogDataKvp.Key || taskId == Guid.Empty)
                {
                    CloseSpecificDialog(ref progressDialogDataKvp.Value.Dialog);
                    progressDialogDataKvp.Value.IsCompleted = true;
                    Logger.Notice($"Dialog for {progressDialogDataKvp.Key} closed");
                }
            }
        }

        protected void CloseSpecificDialog(ref BaseDialog dialog)
        {
            try
            {
                if (dialog == null) return;

                // A ref parameter cannot be captured by a lambda, so a local copy is closed. The
                // caller's field is then set to null.
                var dialogRef = dialog;
                WpfHelper.InvokeMethod(() =>
                {
                    if (dialogRef.IsWindowLoaded)
                    {
                        dialogRef.Close();
                    }
                }, true);
                dialog = null;
            }
            catch (Exception ex)
            {
                Logger.Error("FileTransferUiBase.CloseSpecificDialog", ex);
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to handle directory listings.
        /// </summary>
        [Obfuscation(Exclude = false)]
        public virtual void OnDirectoryList(
            string directoryName, Guid knownFolderId, FileTransferEnums.ErrorCode errorCode,
            string errorDescription, List<FileSystemItem> fileSystemItems)
        { }

        [Obfuscation(Exclude = false)]
        public virtual void OnFileItemEvent(TransferFileItem transferFileItem)
        {
            // Outgoing items are ignored here; only incoming ones are processed.
            if (transferFileItem.IsIncoming)
            {
                ProcessIncomingItemEvent(transferFileItem);
            }
        }

        [Obfuscation(Exclude = false)]
        public virtual void OnFileItemEventLite(TransferTaskInfo transferTask, TransferFileItemInfo transferFileItem)
        {
            if (transferFileItem.IsIncoming)
            {
                ProcessIncomingItemEvent(transferTask, transferFileItem);
            }
        }

        protected virtual void ProcessIncomingItemEvent(TransferFileItem transferFileItem)
        {
            try
            {
                // Only clipboard requests are handled. The task is converted with
                // ToTransferTaskInfo so both overloads share one path.
                if (transferFileItem.RequestType == FileSystemItemsRequest.RequestType.Clipboard)
                {
                    ProcessClipboardItemEvent(transferFileItem.Task.ToTransferTaskInfo(), transferFileItem);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".ProcessIncomingItemEvent", ex);
            }
        }

        protected virtual void ProcessIncomingItemEvent(TransferTaskInfo transferTask, TransferFileItemInfo transferFileItem)
        {
            try
            {
                if (transferFileItem.RequestType == FileSystemItemsRequest.RequestType.Clipboard)
                {
                    ProcessClipboardItemEvent(transferTask, transferFileItem);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ClsName + ".ProcessIncomingItemEvent", ex);
            }
        }

        protected void ProcessClipboardItemEvent(TransferTaskInfo transferTask, TransferFileItemInfo transferFileItem)
        {
            WpfHelper.InvokeMethod(() =>
                {
                    // While the item is still in progress, only the dialog is updated. When the
                    // item is done but the task is still running, nothing happens until the task
                    // itself finishes.
                    if (transferFileItem.InProgress)
                    {
                        ShowProgress(transferTask, transferFileItem);
                        return;
                    }

                    if (transferTask.InProgress == false)
                    {
                        CloseProgressDialog(transferTask.Id);
                        // The destination is compared with the user's Desktop folder, ignoring
                        // case. Desktop pastes get icon placement, and any other folder gets an
                        // Explorer selection.
                        if (transferFileItem.DstDirectoryName.Equals(CommonOsObjects.FileSystem.GetUserKnownFolder(KnownFolder.Desktop), StringComparison.CurrentCultureIgnoreCase))
                        {
                            ProcessClipboardItemDesktopParameters(transferTask);
                        }
                        else
                        {
                            ProcessClipboardItemExplorerParameters(transferTask);
                        }
                        // Clears the recorded paste point so the next paste does not reuse a stale
                        // position.
                        ClipboardFilesBase.ResetDesktopPastePoint();
                    }
                }, false
            );
        }

        private void ProcessClipboardItemDesktopParameters(TransferTaskInfo transferTask)
        {
            WinApiWindows.RefreshDesktopIcons(); // refresh desktop: prevent drop on icon
            Thread.Sleep(250); // delay to wait for updating desktop items by system react

            DesktopItemsOperations desktopOperation = new DesktopItemsOperations();

            Point pointToDropWithIcons = default(Point);
            // Icons are placed only when desktop auto-arrange is off and a paste point was
            // recorded. With auto-arrange on, the result is false whatever the point is.
            bool dropWithIcons = !(WinApiExplorer.DesktopIconsAutoArrangeIsSet() || !ClipboardFilesBase.GetDesktopPastePoint(out pointToDropWithIcons));
            if (dropWithIcons)
            {
                // if desktop icons aren't aligned, we need to fix drop point by icon size 
                // as icons are positioned by top left angle not by mouse pointer
                var iconRect = desktopOperation.GetIconRect(0);
                // The size of the icon at index 0 is used to shift the point left by half a width
                // and up by a full height, so the icon sits above and centred on the pointer. For
                // a 75x70 icon, the point (500,400) becomes (463,330), because the halving uses
                // integer division.
                pointToDropWithIcons.X -= (iconRect.Right - iconRect.Left) / 2;
                pointToDropWithIcons.Y -= iconRect.Bottom - iconRect.Top;
            }

            var processedTaskItems = new List<string>();
            foreach (var taskItem in transferTask.Items)
            {
                // Items inside subfolders collapse to their top-level folder name, so a folder
                // holding many files is placed once. For example, "\Photos\Trip" becomes "Photos".
                var processedName = string.IsNullOrEmpty(taskItem.SubdirectoryName)
                                        ? taskItem.Name
                                        : taskItem.SubdirectoryName.TrimStart(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar)[0];

                if (!processedTaskItems.Contains(processedName))
                {
                    processedTaskItems.Add(processedName);

                    if (dropWithIcons)
                    {
                        var pointApiToDrop = WinApiCommon.PointApiFromPoint(pointToDropWithIcons);
                        desktopOperation.SetIconPosition(processedName, pointApiToDrop);

                        // update drop item x offset due to actual icon width
                        pointToDropWithIcons.X = desktopOperation.GetIconRect(processedName).Right;
                    }
                }
            }

            // Every collected name is selected, whether or not it was repositioned.
            desktopOperation.SelectIconNames(processedTaskItems, true);
        }

        private void ProcessClipboardItemExplorerParameters(TransferTaskInfo transferTask)
        {
            var pathsToSelect = new List<string>();
            foreach (var taskItem in transferTask.Items)
            {
                // Uses the same top-level collapsing as the desktop case, but builds a full path
                // under the destination directory. Files with no subdirectory use their FullName.
                var pathToSelect = string.IsNullOrEmpty(taskItem.SubdirectoryName)
                                       ? taskItem.FullName
                                       : Path.Combine(taskItem.DstDirectoryName, taskItem.SubdirectoryName.TrimStart(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar)[0]);

                if (!pathsToSelect.Contains(pathToSelect))
                {
                    pathsToSelect.Add(pathToSelect);
                }
            }

            // wait for explorer to complete pasting items, 1000ms is minimal value for window
            Thread.Sleep(1000);
            WinApiExplorer.SetExplorerSelectedItems(pathsToSelect);
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to report send-request errors.
        /// </summary>
        [Obfuscation(Exclude = false)]
        public virtual void OnFileTransferSendRequestError(string clientId, string error)
        { }
    }
}
