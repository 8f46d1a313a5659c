using System;
using System.Collections.Generic;
using GalroLio.CommonHelpers;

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
    }

    [Serializable]
    public class FileSystemItem
    {
        public string Name;
        public bool IsDirectory;
        public long Size;
        public DateTime Modified;
    }

    /// <summary>
    /// A transfer task (a set of files in one direction) as the other side sees it.
    /// </summary>
    [Serializable]
    public class TransferTaskInfo : ToAndFromString<TransferTaskInfo>
    {
        public Guid Id;
        public bool Upload;
        public int FilesCount;
    }

    [Serializable]
    public class TransferFileItemInfo : ToAndFromString<TransferFileItemInfo>
    {
        public Guid Id;
        public string Name;
        public long Size;
        public long Transferred;
        public FileTransferEnums.ErrorCode ErrorCode;
    }

    public class TransferTask
    {
        public Guid Id = Guid.NewGuid();
        public bool Upload;
        public List<TransferFileItem> Items = new List<TransferFileItem>();

        public TransferTaskInfo ToTransferTaskInfo() => new TransferTaskInfo { Id = Id, Upload = Upload, FilesCount = Items.Count };
    }

    public class TransferFileItem
    {
        public Guid Id = Guid.NewGuid();
        public TransferTask Task;
        public string Name;
        public long Size;
        public long Transferred;
        public FileTransferEnums.ErrorCode ErrorCode;

        public TransferFileItemInfo ToTransferFileItemInfo() => new TransferFileItemInfo
        {
            Id = Id, Name = Name, Size = Size, Transferred = Transferred, ErrorCode = ErrorCode
        };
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
        void CancelFileTransfer(object dialogValue, List<Guid> fileIds);
    }
}
