using System;
using System.Collections.Generic;
using System.Linq;
using GalroLio.CommonHelpers;
using Newtonsoft.Json;

namespace GalroLio.FileTransfer
{
    public static class FileTransferEnums
    {
        public enum ErrorCode
        {
            None,
            NotFound,
            AccessDenied,
            Cancelled,
            Failed
        }

        public enum ItemState
        {
            Pending,
            InProgress,
            Completed,
            Failed,
            Cancelled
        }

        /// <summary>
        /// Order of the file browser's groups: drives, then folders, then files.
        /// </summary>
        public enum ItemType
        {
            Drive,
            Folder,
            File
        }
    }

    /// <summary>
    /// One row of a directory listing (a drive, a folder or a file).
    /// </summary>
    [Serializable]
    public class FileSystemItem
    {
        public string Name { get; set; }
        public FileTransferEnums.ItemType Type { get; set; }
        public long Size { get; set; }
        public DateTime Modified { get; set; }
        /// <summary>
        /// Set for the user's known folders (Desktop, Documents...) listed at the top level.
        /// </summary>
        public Guid KnownFolderId { get; set; }

        [JsonIgnore]
        public string ModifiedDateFormatted => Modified.ToString("g");

        public CommonOsObjects.FileSystem.FileTypeInfo ResolveFileExtension() => CommonOsObjects.FileSystem.TypeResolver.ResolveFile(Name);
    }

    /// <summary>
    /// Lists a directory: DirectoryName, or the known folder KnownFolderId when DirectoryName is empty, or the top
    /// level (known folders and drives) when both are empty. NewDirectoryName is created in it and DeleteItemNames
    /// are deleted from it before it is listed.
    /// </summary>
    [Serializable]
    public class ListDirectoryRequest : ToAndFromString<ListDirectoryRequest>
    {
        public string DirectoryName;
        public Guid KnownFolderId;
        public string NewDirectoryName;
        public List<string> DeleteItemNames;
    }

    /// <summary>
    /// Files and folders (full paths) to copy into DstDirectory.
    /// </summary>
    [Serializable]
    public class FileSystemItemsRequest : ToAndFromString<FileSystemItemsRequest>
    {
        public enum RequestType
        {
            /// <summary>The other side is asked to send its items here.</summary>
            SendRequest,
            Download,
            /// <summary>Files only, picked in the file browser.</summary>
            FsiFiles,
            /// <summary>Files and folders picked in the file browser.</summary>
            FsiItems,
            Clipboard,
            PrintFile
        }

        public RequestType Type;
        public List<string> Items = new List<string>();
        public string DstDirectory;
        public bool IsGeneratedLocally;

        /// <summary>
        /// Null when there are no files.
        /// </summary>
        public static FileSystemItemsRequest FromFilesList(IEnumerable<string> files, string dstDirectory)
        {
            var items = files?.Where(f => !string.IsNullOrEmpty(f)).ToList();
            if (items == null || items.Count == 0)
                return null;
            return new FileSystemItemsRequest { Items = items, DstDirectory = dstDirectory };
        }
    }

    /// <summary>
    /// A transfer task (a set of files in one direction) as the other side sees it.
    /// </summary>
    [Serializable]
    public class TransferTaskInfo : ToAndFromString<TransferTaskInfo>
    {
        public Guid Id;
        public bool InProgress;
        public int Progress;
        public List<TransferFileItemInfo> Items = new List<TransferFileItemInfo>();
    }

    [Serializable]
    public class TransferFileItemInfo : ToAndFromString<TransferFileItemInfo>
    {
        public Guid Id;
        /// <summary>Name at the destination.</summary>
        public string Name;
        /// <summary>Name at the source.</summary>
        public string OriginalName;
        /// <summary>Full path at the destination.</summary>
        public string FullName;
        public string DstDirectoryName;
        /// <summary>Path below DstDirectoryName of an item copied inside a folder, else empty.</summary>
        public string SubdirectoryName;
        public string RemoteUserInfo;
        public long Length;
        public int PartsCount;
        public int PartsCompleted;
        public FileTransferEnums.ItemState State;
        public FileTransferEnums.ErrorCode ErrorCode;
        public string ErrorDescription;
        public bool IsIncoming;
        public FileSystemItemsRequest.RequestType RequestType;

        [JsonIgnore]
        public bool InProgress => State == FileTransferEnums.ItemState.InProgress;

        [JsonIgnore]
        public int Progress => PartsCount == 0 ? (State == FileTransferEnums.ItemState.Completed ? 100 : 0) : PartsCompleted * 100 / PartsCount;
    }

    public class TransferTask
    {
        public Guid Id = Guid.NewGuid();
        public List<TransferFileItem> Items = new List<TransferFileItem>();

        public bool InProgress => Items.Any(i => i.InProgress || i.State == FileTransferEnums.ItemState.Pending);

        public int Progress => Items.Count == 0 ? 0 : (int)Items.Average(i => i.Progress);

        public TransferTaskInfo ToTransferTaskInfo() => new TransferTaskInfo
        {
            Id = Id, InProgress = InProgress, Progress = Progress,
            Items = Items.Select(i => i.ToTransferFileItemInfo()).ToList()
        };
    }

    public class TransferFileItem : TransferFileItemInfo
    {
        [JsonIgnore]
        public TransferTask Task;

        public TransferFileItemInfo ToTransferFileItemInfo() => TransferFileItemInfo.FromString(ToString());
    }

    /// <summary>
    /// Directory listings and file progress of a transfer.
    /// </summary>
    public interface IFileTransferEventsHandler
    {
        void OnDirectoryList(string directoryName, Guid knownFolderId, FileTransferEnums.ErrorCode errorCode,
            string errorDescription, List<FileSystemItem> fileSystemItems);
        void OnFileItemEvent(TransferFileItem transferFileItem);
    }

    /// <summary>
    /// File progress as the engine's owner gets it.
    /// </summary>
    public interface IFileTransferCoreOwnerEventsHandler
    {
        void OnFileItemEventLite(TransferTaskInfo transferTask, TransferFileItemInfo transferFileItem);
    }

    public interface IFileTransferSioOwnerEventsHandlerBase
    {
        void OnFileTransferSendRequestError(string clientId, string error);
    }

    /// <summary>
    /// One client's file transfer inside the engine.
    /// </summary>
    public interface IFileTransferControlBase
    {
        void SetEventsHandler(IFileTransferEventsHandler eventsHandler);
        /// <summary>
        /// Cancels the items fileIds, or with none every item (dialogValue true: the sent ones, false: the received
        /// ones, null: all).
        /// </summary>
        void CancelFileTransfer(object dialogValue, List<Guid> fileIds);
    }

    /// <summary>
    /// The viewer's file transfer inside the engine: its totals, remote listings (answered through
    /// OnDirectoryList) and sending.
    /// </summary>
    public interface IFileTransferControl : IFileTransferControlBase
    {
        bool InProgress { get; }
        bool SendInProgress { get; }
        int SendProgress { get; }
        ulong ActiveSendDataLength { get; }
        bool ReceiveInProgress { get; }
        int ReceiveProgress { get; }
        ulong ActiveReceiveDataLength { get; }
        void ListDirectory(ListDirectoryRequest request);
        void SendByRequest(FileSystemItemsRequest request, out string error);
    }

    /// <summary>
    /// What the file transfer manager's panes ask of their owner.
    /// </summary>
    public interface IFileTransferControlsEventsHandler
    {
        void ProcessFileTransferRequest(bool isDownload, FileSystemItemsRequest request, out string error);
        void ListDirectory(bool isRemote, ListDirectoryRequest request);
        void CancelItem(Guid itemId);
        void CancelAll(object sendButReceive);
        void HideInactive();
        bool IsRemotePrintSupported { get; }
        bool IsRemoteCreateDeleteItemsSupported { get; }
        bool SendIsInProgress { get; }
        int SendProgress { get; }
        ulong ActiveSendDataLength { get; }
        bool ReceiveIsInProgress { get; }
        int ReceiveProgress { get; }
        ulong ActiveReceiveDataLength { get; }
    }
}
