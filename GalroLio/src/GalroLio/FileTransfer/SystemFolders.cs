using System;
using System.Collections.Generic;
using GalroLio.CommonHelpers;

namespace GalroLio.FileTransfer.SystemFolders
{
    /// <summary>
    /// The user's folders that the file browser lists at the top level, by the ids that travel in
    /// ListDirectoryRequest.KnownFolderId (Windows' known folder ids).
    /// </summary>
    public static class KnownFolders
    {
        public static readonly IReadOnlyList<KeyValuePair<Guid, KnownFolder>> All = new[]
        {
            new KeyValuePair<Guid, KnownFolder>(new Guid("B4BFCC3A-DB2C-424C-B029-7FE99A87C641"), KnownFolder.Desktop),
            new KeyValuePair<Guid, KnownFolder>(new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7"), KnownFolder.MyDocuments),
            new KeyValuePair<Guid, KnownFolder>(new Guid("374DE290-123F-4565-9164-39C4925E467B"), KnownFolder.Downloads),
            new KeyValuePair<Guid, KnownFolder>(new Guid("4BD8D571-6D19-48D3-BE97-422220080E43"), KnownFolder.MyMusic),
            new KeyValuePair<Guid, KnownFolder>(new Guid("33E28130-4E1E-4676-835A-98395C3BC3BB"), KnownFolder.MyPictures),
            new KeyValuePair<Guid, KnownFolder>(new Guid("18989B1D-99B5-455B-841C-AB7C74E4DDFC"), KnownFolder.MyVideos)
        };

        /// <summary>
        /// The folder's path, or null for an id that isn't a known folder.
        /// </summary>
        public static string GetPath(Guid knownFolderId)
        {
            foreach (var folder in All)
            {
                if (folder.Key == knownFolderId)
                    return CommonOsObjects.FileSystem.GetUserKnownFolder(folder.Value);
            }
            return null;
        }
    }
}
