using System.IO;

namespace GalroLio.Common.Sd
{
    /// <summary>
    /// Where the service leaves the port of its srv-m channel on Windows.
    /// </summary>
    public class ServiceFiles : BufferFile
    {
        public static ServiceFiles Instance { get; } = new ServiceFiles();

        private ServiceFiles() : base(Path.Combine(RaFolders.ServicePath(), "files"))
        {
        }
    }
}
