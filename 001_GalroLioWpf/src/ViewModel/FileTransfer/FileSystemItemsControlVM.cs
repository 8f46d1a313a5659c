using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using GalroLio.FileTransfer;
using GalroLio.Wpf.Controls;
using GalroLio.Wpf.Controls.FileTransfer;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    /// <summary>
    /// One pane of the file transfer manager: a folder of this computer or of the remote one, browsed
    /// through the owner's ListDirectory (answered by OnDirectoryList), with history, a new folder, deletion,
    /// and transfers of the selection to the other pane's folder.
    /// </summary>
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class FileSystemItemsControlVM : INotifyPropertyChanged
    {
        private const string ClsName = nameof(FileSystemItemsControlVM);
        private IFileTransferControlsEventsHandler _eventsHandler;
        private readonly List<ListDirectoryHistoryItemVM> _back = new List<ListDirectoryHistoryItemVM>();
        private readonly List<ListDirectoryHistoryItemVM> _forward = new List<ListDirectoryHistoryItemVM>();
        private List<FileSystemItem> _selectedItems = new List<FileSystemItem>();
        private Guid _currentKnownFolderId;
        private bool _historyVisible;
        private bool _directoryTextVisible;
        private string _currentDirectory = string.Empty;
        // Set while a listing that Back/Forward asked for is awaited, so it isn't pushed on the history again.
        private bool _historyMove;

        public FileSystemItemsControlVM()
        {
            BackCommand = new CustomCommand(o => Back());
            ForwardCommand = new CustomCommand(o => Forward());
            UpCommand = new CustomCommand(o => Up());
            RefreshCommand = new CustomCommand(o => Refresh());
            ShowHistoryCommand = new CustomCommand(o => HistoryVisible = History.Count > 0);
            TransferCommand = new CustomCommand(o => Transfer(CreateRequestFromSelection()));
            PrintCommand = new CustomCommand(o => Print());
            DeleteCommand = new CustomCommand(o => Delete());
            CreateNewFolderCommand = new CustomCommand(o => CreateNewFolder());
        }

        public DialogWindowVM OwnerVm { get; private set; }
        public bool IsRemote { get; private set; }
        public string ComputerName { get; private set; }
        public FileSystemItemsVMCollection Items { get; } = new FileSystemItemsVMCollection();
        public ObservableCollection<ListDirectoryHistoryItemVM> History { get; } = new ObservableCollection<ListDirectoryHistoryItemVM>();

        public ICommand BackCommand { get; }
        public ICommand ForwardCommand { get; }
        public ICommand UpCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand ShowHistoryCommand { get; }
        public ICommand TransferCommand { get; }
        public ICommand PrintCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand CreateNewFolderCommand { get; }

        /// <summary>
        /// Lists defaultDirectory (the top level when it is empty) when listNow is set.
        /// </summary>
        public void Init(DialogWindowVM ownerVm, FileTransferItemsVMCollection fileTransferItems, IFileTransferControlsEventsHandler eventsHandler,
            bool isRemote, string computerName, string defaultDirectory, bool listNow)
        {
            OwnerVm = ownerVm;
            _eventsHandler = eventsHandler;
            IsRemote = isRemote;
            ComputerName = computerName;
            OnPropertyChanged(nameof(ComputerName));
            if (listNow)
                ListDirectory(new ListDirectoryRequest { DirectoryName = defaultDirectory });
        }

        /// <summary>The folder shown; empty at the top level (known folders and drives).</summary>
        public string CurrentDirectory
        {
            get => _currentDirectory;
            private set
            {
                _currentDirectory = value ?? string.Empty;
                OnPropertyChanged(nameof(CurrentDirectory));
                OnPropertyChanged(nameof(CurrentDirectoryText));
                OnPropertyChanged(nameof(CreateNewFolderEnabled));
                OnPropertyChanged(nameof(DropEnabled));
            }
        }

        public string CurrentDirectoryText => string.IsNullOrEmpty(_currentDirectory) ? ComputerName : _currentDirectory;

        public bool HistoryVisible
        {
            get => _historyVisible;
            set
            {
                _historyVisible = value;
                OnPropertyChanged(nameof(HistoryVisible));
            }
        }

        public bool DirectoryTextVisible => _directoryTextVisible;

        public void SetDirectoryTextVisibility(bool visible)
        {
            _directoryTextVisible = visible;
            OnPropertyChanged(nameof(DirectoryTextVisible));
        }

        /// <summary>Folders can be created and items deleted or dropped here: a folder, and the remote side allows it.</summary>
        public bool CreateNewFolderEnabled => !string.IsNullOrEmpty(_currentDirectory) && (!IsRemote || _eventsHandler.IsRemoteCreateDeleteItemsSupported);
        public bool DropEnabled => CreateNewFolderEnabled;
        public bool DeleteEnabled => CreateNewFolderEnabled && _selectedItems.Count > 0;
        public bool DragEnabled => !string.IsNullOrEmpty(_currentDirectory) && _selectedItems.Count > 0;
        public bool PrintEnabled => IsRemote && _eventsHandler.IsRemotePrintSupported && _selectedItems.Count == 1
                                    && _selectedItems[0].Type == FileTransferEnums.ItemType.File;

        public void OnSelectionChanged(IList selectedItems)
        {
            _selectedItems = selectedItems.OfType<FileSystemItem>().ToList();
            OnPropertyChanged(nameof(DeleteEnabled));
            OnPropertyChanged(nameof(DragEnabled));
            OnPropertyChanged(nameof(PrintEnabled));
        }

        /// <summary>
        /// A drive or folder is opened; a file is transferred to the other pane.
        /// </summary>
        public void ProcessItem(FileSystemItem item)
        {
            if (item.Type == FileTransferEnums.ItemType.File)
            {
                Transfer(CreateRequest(new List<FileSystemItem> { item }));
                return;
            }
            ListDirectory(item.KnownFolderId != Guid.Empty && string.IsNullOrEmpty(_currentDirectory)
                ? new ListDirectoryRequest { KnownFolderId = item.KnownFolderId }
                : new ListDirectoryRequest { DirectoryName = Path.Combine(_currentDirectory, item.Name) });
        }

        public void SetCurrentDirectory(string directory) => ListDirectory(new ListDirectoryRequest { DirectoryName = directory?.Trim() });

        public void Refresh() => ListDirectory(new ListDirectoryRequest { DirectoryName = _currentDirectory, KnownFolderId = _currentKnownFolderId });

        public void Up()
        {
            if (string.IsNullOrEmpty(_currentDirectory))
                return;
            ListDirectory(new ListDirectoryRequest { DirectoryName = Path.GetDirectoryName(_currentDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)) ?? string.Empty });
        }

        public void Back() => MoveInHistory(_back, _forward);

        public void Forward() => MoveInHistory(_forward, _back);

        private void MoveInHistory(List<ListDirectoryHistoryItemVM> from, List<ListDirectoryHistoryItemVM> to)
        {
            if (from.Count == 0)
                return;
            var item = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            to.Add(CurrentHistoryItem());
            _historyMove = true;
            ListDirectory(new ListDirectoryRequest { DirectoryName = item.Name, KnownFolderId = item.KnownFolderId });
        }

        private ListDirectoryHistoryItemVM CurrentHistoryItem()
        {
            var item = new ListDirectoryHistoryItemVM { Name = _currentDirectory, KnownFolderId = _currentKnownFolderId };
            item.ApplyCommand = new CustomCommand(o =>
            {
                HistoryVisible = false;
                ListDirectory(new ListDirectoryRequest { DirectoryName = item.Name, KnownFolderId = item.KnownFolderId });
            });
            return item;
        }

        private void ListDirectory(ListDirectoryRequest request)
        {
            try
            {
                _eventsHandler.ListDirectory(IsRemote, request);
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.ListDirectory", e);
            }
        }

        /// <summary>
        /// A failed listing leaves the pane as it was and shows the error.
        /// </summary>
        public void OnDirectoryList(string directoryName, Guid knownFolderId, FileTransferEnums.ErrorCode errorCode, string errorDescription,
            List<FileSystemItem> fileSystemItems)
        {
            var historyMove = _historyMove;
            _historyMove = false;
            if (errorCode != FileTransferEnums.ErrorCode.None)
            {
                ShowError(string.IsNullOrEmpty(errorDescription) ? errorCode.ToString() : errorDescription);
                return;
            }

            if (!historyMove && !string.Equals(directoryName ?? string.Empty, _currentDirectory, StringComparison.CurrentCultureIgnoreCase))
            {
                _back.Add(CurrentHistoryItem());
                _forward.Clear();
            }
            History.Clear();
            foreach (var item in Enumerable.Reverse(_back))
                History.Add(item);

            _currentKnownFolderId = knownFolderId;
            CurrentDirectory = directoryName;
            Items.Clear();
            foreach (var item in (fileSystemItems ?? new List<FileSystemItem>()).OrderBy(i => i.Type).ThenBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase))
                Items.Add(item);
            OnSelectionChanged(new List<FileSystemItem>());
        }

        /// <summary>
        /// Relists this pane when the task's items arrived in its folder.
        /// </summary>
        public void OnTaskCompleted(TransferTask task)
        {
            if (task.Items.Any(i => string.Equals(i.DstDirectoryName, _currentDirectory, StringComparison.CurrentCultureIgnoreCase)))
                Refresh();
        }

        public string SerializeCopyRequest() => CreateRequestFromSelection()?.ToString();

        public FileSystemItemsRequest DeserializeCopyRequest(string text) => FileSystemItemsRequest.FromString(text);

        /// <summary>
        /// Items dropped from the other pane: a download when this pane is this computer's.
        /// </summary>
        public void OnDrop(FileSystemItemsRequest request) => ProcessRequest(!IsRemote, request);

        private FileSystemItemsRequest CreateRequestFromSelection() => CreateRequest(_selectedItems.Where(i => i.Type != FileTransferEnums.ItemType.Drive).ToList());

        private FileSystemItemsRequest CreateRequest(List<FileSystemItem> items)
        {
            var request = FileSystemItemsRequest.FromFilesList(items.Select(i => Path.Combine(_currentDirectory, i.Name)), null);
            if (request != null)
                request.Type = items.All(i => i.Type == FileTransferEnums.ItemType.File)
                    ? FileSystemItemsRequest.RequestType.FsiFiles
                    : FileSystemItemsRequest.RequestType.FsiItems;
            return request;
        }

        /// <summary>
        /// Sends items of this pane to the other pane's folder: a download when this pane is the remote one.
        /// </summary>
        private void Transfer(FileSystemItemsRequest request) => ProcessRequest(IsRemote, request);

        private void Print()
        {
            var request = CreateRequestFromSelection();
            if (request == null)
                return;
            request.Type = FileSystemItemsRequest.RequestType.PrintFile;
            ProcessRequest(true, request);
        }

        private void ProcessRequest(bool isDownload, FileSystemItemsRequest request)
        {
            if (request == null)
                return;
            var owner = OwnerVm as FileTransferExtendedControlVM;
            string error = null;
            if (owner != null)
                owner.ProcessFileTransferRequest(isDownload, request, out error);
            else
                _eventsHandler.ProcessFileTransferRequest(isDownload, request, out error);
            if (!string.IsNullOrEmpty(error))
                ShowError(error);
        }

        private void Delete()
        {
            if (!DeleteEnabled)
                return;
            var names = _selectedItems.Select(i => i.Name).ToList();
            var parameters = new MessageBoxParameters
            {
                MessageText = IsRemote ? Resources.strDeleteFileSystemItemsConfirmationRemote : Resources.strDeleteFileSystemItemsConfirmationThis,
                MessageBoxButton = MessageBoxButton.YesNo,
                MessageBoxImage = MessageBoxImage.Question
            };
            parameters.ActionOnClose = o =>
            {
                if (parameters.MessageBoxResult == MessageBoxResult.Yes)
                    ListDirectory(new ListDirectoryRequest { DirectoryName = _currentDirectory, DeleteItemNames = names });
            };
            OwnerVm.ShowMessageBox(parameters);
        }

        private void CreateNewFolder()
        {
            if (!CreateNewFolderEnabled)
                return;
            var control = new CreateNewFolderControl();
            var vm = (CreateNewFolderControlVM)control.DataContext;
            vm.OwnerWindowVM = OwnerVm;
            var directory = _currentDirectory;
            vm.Closed += (sender, args) =>
            {
                if (vm.DialogResult == true && !string.IsNullOrEmpty(vm.Name))
                    ListDirectory(new ListDirectoryRequest { DirectoryName = directory, NewDirectoryName = vm.Name });
            };
            ((IModalControls)OwnerVm).ModalControls.Show(new ModalControlItem { UserControl = control });
        }

        private void ShowError(string text)
        {
            OwnerVm?.ShowMessageBox(new MessageBoxParameters { MessageText = text, MessageBoxImage = MessageBoxImage.Error });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
