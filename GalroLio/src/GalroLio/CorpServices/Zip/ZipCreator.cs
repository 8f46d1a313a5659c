using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace GalroLio.CorpServices.Zip
{
    /// <summary>
    /// Collects files and writes them into one zip archive.
    /// </summary>
    public class ZipCreator
    {
        private readonly List<AttachedFile> _files = new List<AttachedFile>();

        public void AddFile(AttachedFile file)
        {
            _files.Add(file);
        }

        /// <summary>
        /// Writes the archive to path, replacing a file already there.
        /// </summary>
        public void Create(string path)
        {
            using var stream = new FileStream(path, FileMode.Create);
            using var archive = new ZipArchive(stream, ZipArchiveMode.Create);
            foreach (var file in _files)
            {
                archive.CreateEntryFromFile(file.FullPath, file.NameInArchive ?? Path.GetFileName(file.FullPath));
            }
        }
    }
}
