using System;
using System.IO;
using System.Linq;

namespace GalroLio.CommonHelpers
{
    /// <summary>
    /// The user's folders that the UI opens dialogs in and lists in the file browser.
    /// </summary>
    public enum KnownFolder
    {
        Desktop,
        MyDocuments,
        Personal = MyDocuments,
        Downloads,
        MyMusic,
        MyPictures,
        MyVideos
    }

    public static partial class CommonOsObjects
    {
        public static partial class FileSystem
        {
            public static string GetUserKnownFolder(KnownFolder folder)
            {
                switch (folder)
                {
                    case KnownFolder.Desktop: return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    case KnownFolder.MyMusic: return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                    case KnownFolder.MyPictures: return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    case KnownFolder.MyVideos: return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                    case KnownFolder.Downloads: return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
                    default: return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                }
            }

            /// <summary>
            /// A full path of a folder or file that exists.
            /// </summary>
            public static bool IsValidPath(string path) =>
                Path.IsPathFullyQualified(path) && (Directory.Exists(path) || File.Exists(path));

            /// <summary>
            /// What the file browser shows for a file type: its description, whether it prints, its icon.
            /// </summary>
            public class FileTypeInfo
            {
                public string TypeDescription;
                public bool IsPrintable;
                public System.Drawing.Bitmap Bitmap;
            }
        }
    }

    public static class FileSystemHelper
    {
        public static string ReplaceInvalidFileCharacters(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            var invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
