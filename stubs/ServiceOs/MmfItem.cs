// Stand-in for the Windows named memory-mapped item that the service shares with a session's
// screen helper (one per helper id and monitor). Here it is a memory-mapped file without a name
// (named maps are Windows-only), kept until disposed.
using System;
using System.IO.MemoryMappedFiles;

namespace GalroLio.Common.Sd
{
    public class MmfItem : IDisposable
    {
        private const long Capacity = 64 * 1024;
        private readonly MemoryMappedFile _file;

        public int Id { get; }
        public int MonitorIndex { get; }

        public MmfItem(bool create, bool writable, int id, int monitorIndex)
        {
            Id = id;
            MonitorIndex = monitorIndex;
            _file = MemoryMappedFile.CreateNew(null, Capacity, writable ? MemoryMappedFileAccess.ReadWrite : MemoryMappedFileAccess.Read);
        }

        public void Dispose() => _file.Dispose();
    }
}
