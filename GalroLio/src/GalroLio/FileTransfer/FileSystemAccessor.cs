using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalroLio.FileTransfer.SystemFolders;
using GalroLio.Log;

namespace GalroLio.FileTransfer
{
    /// <summary>
    /// The file system that a side of a file transfer lists and reads or writes: this process's own
    /// (FileSystemAccessor), or the user session's through the Sd helper.
    /// </summary>
    public interface IFileSystemAccessor
    {
        /// <summary>The top level: the user's known folders that exist, then the drives.</summary>
        List<FileSystemItem> GetRootItems();
        string GetKnownFolderPath(Guid knownFolderId);
        /// <summary>Folders, then files; throws DirectoryNotFoundException, UnauthorizedAccessException...</summary>
        List<FileSystemItem> GetDirectoryItems(string directoryName);
        void CreateDirectory(string path);
        /// <summary>Deletes a file, or a folder with its content.</summary>
        void DeleteItem(string path);
        Stream OpenFile(string path, FileMode mode, FileAccess access);
    }

    public class FileSystemAccessor : IFileSystemAccessor
    {
        public List<FileSystemItem> GetRootItems()
        {
            var items = new List<FileSystemItem>();
            foreach (var folder in KnownFolders.All)
            {
                var path = KnownFolders.GetPath(folder.Key);
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                    items.Add(new FileSystemItem { Name = Path.GetFileName(path), Type = FileTransferEnums.ItemType.Folder, KnownFolderId = folder.Key });
            }
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType is DriveType.Fixed or DriveType.Removable or DriveType.Network or DriveType.CDRom && drive.IsReady)
                    items.Add(new FileSystemItem { Name = drive.Name, Type = FileTransferEnums.ItemType.Drive, Size = drive.TotalSize });
            }
            return items;
        }

        public string GetKnownFolderPath(Guid knownFolderId) => KnownFolders.GetPath(knownFolderId);

        public List<FileSystemItem> GetDirectoryItems(string directoryName)
        {
            var directory = new DirectoryInfo(directoryName);
            var folders = directory.EnumerateDirectories().Select(d => new FileSystemItem
                { Name = d.Name, Type = FileTransferEnums.ItemType.Folder, Modified = d.LastWriteTime });
            var files = directory.EnumerateFiles().Select(f => new FileSystemItem
                { Name = f.Name, Type = FileTransferEnums.ItemType.File, Size = f.Length, Modified = f.LastWriteTime });
            return folders.Concat(files).ToList();
        }

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public void DeleteItem(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            else if (File.Exists(path))
                File.Delete(path);
            else
                throw new FileNotFoundException($"'{path}' was not found.", path);
        }

        public Stream OpenFile(string path, FileMode mode, FileAccess access) => new FileStream(path, mode, access, FileShare.Read);
    }

    /// <summary>
    /// Answers a ListDirectoryRequest through a file system accessor: does the request's folder creation and
    /// deletions, then lists its directory.
    /// </summary>
    public class DirectoryHelper
    {
        private readonly IFileSystemAccessor _accessor;

        public DirectoryHelper(IFileSystemAccessor accessor)
        {
            _accessor = accessor;
        }

        /// <summary>
        /// Sets request.DirectoryName to the directory listed (the known folder's path for a known folder).
        /// </summary>
        public FileTransferEnums.ErrorCode OnListDirectoryRequest(int clientDeviceId, ListDirectoryRequest request,
            out List<FileSystemItem> directoryList, out string errorDescription)
        {
            directoryList = null;
            errorDescription = null;
            try
            {
                if (string.IsNullOrEmpty(request.DirectoryName) && request.KnownFolderId != Guid.Empty)
                {
                    request.DirectoryName = _accessor.GetKnownFolderPath(request.KnownFolderId);
                    if (request.DirectoryName == null)
                        throw new DirectoryNotFoundException(request.KnownFolderId.ToString());
                }
                if (string.IsNullOrEmpty(request.DirectoryName))
                {
                    directoryList = _accessor.GetRootItems();
                    return FileTransferEnums.ErrorCode.None;
                }
                if (!string.IsNullOrEmpty(request.NewDirectoryName))
                    _accessor.CreateDirectory(Path.Combine(request.DirectoryName, request.NewDirectoryName));
                foreach (var name in request.DeleteItemNames ?? new List<string>())
                    _accessor.DeleteItem(Path.Combine(request.DirectoryName, name));
                directoryList = _accessor.GetDirectoryItems(request.DirectoryName);
                return FileTransferEnums.ErrorCode.None;
            }
            catch (Exception ex)
            {
                Logger.Warn($"DirectoryHelper.OnListDirectoryRequest({clientDeviceId}, {request.DirectoryName}): {ex.Message}");
                errorDescription = ex.Message;
                return ex switch
                {
                    DirectoryNotFoundException or FileNotFoundException => FileTransferEnums.ErrorCode.NotFound,
                    UnauthorizedAccessException => FileTransferEnums.ErrorCode.AccessDenied,
                    _ => FileTransferEnums.ErrorCode.Failed
                };
            }
        }
    }
}
