// Stand-in for the engine's file transfer (it moves files between the sides of a session): it is part of
// the product's native engine, which can't run here. With no engine there are no transfers to end; files to print are received
// into a folder under the temp folder.
using System.IO;

namespace GalroLio.FileTransfer
{
    public static class FileTransfer
    {
        public static void Terminate()
        {
        }

        public static string GetTempPrintDirectory(bool create)
        {
            var path = Path.Combine(Path.GetTempPath(), "GalroLio", "Print");
            if (create)
                Directory.CreateDirectory(path);
            return path;
        }
    }
}
