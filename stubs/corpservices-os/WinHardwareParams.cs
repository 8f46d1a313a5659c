// Stand-in for the OS helpers that MacBackupUtils reaches through "using static WinHardwareParams":
// FolderAccess (grants every user access to a folder) and darwin (sets macOS file attributes).
// Their only work is calling the operating system, which this machine lacks in that form; here they
// do the plain equivalent with Unix file modes.
using System.IO;

namespace GalroLio.CorpServices
{
    public static class WinHardwareParams
    {
        public class FolderAccess
        {
            private static readonly FolderAccess _instance = new FolderAccess();

            public static FolderAccess GetInstance() => _instance;

            public void GrantAccess(string path)
            {
                File.SetUnixFileMode(path, File.GetUnixFileMode(path) | UnixFileMode.OtherRead | UnixFileMode.OtherWrite | UnixFileMode.OtherExecute
                    | UnixFileMode.GroupRead | UnixFileMode.GroupWrite | UnixFileMode.GroupExecute);
            }
        }

        public static class darwin
        {
            public enum MacFileAttr { Writable }

            public enum MacOwnerAttr { All }

            public static void setFileAttributes(MacFileAttr attr, MacOwnerAttr owner, string path)
            {
                File.SetUnixFileMode(path, File.GetUnixFileMode(path) | UnixFileMode.UserWrite | UnixFileMode.GroupWrite | UnixFileMode.OtherWrite);
            }
        }
    }
}
