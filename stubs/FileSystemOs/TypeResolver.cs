// Stand-in for the shell's file type lookup (description, print verb and icon of a file type, drive or
// known folder), which is Windows' registry and shell and isn't on this machine. Here: the extension as
// the description, printable for the types that a plain print queue (lp) takes, and no icon.
using System;
using System.IO;
using System.Linq;

namespace GalroLio.CommonHelpers
{
    public static partial class CommonOsObjects
    {
        public static partial class FileSystem
        {
            public static class TypeResolver
            {
                private static readonly string[] PrintableExtensions = { ".txt", ".pdf", ".ps", ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff" };

                public static FileTypeInfo ResolveFile(string fileName)
                {
                    var extension = Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant();
                    return new FileTypeInfo
                    {
                        TypeDescription = extension.Length > 1 ? extension.Substring(1).ToUpperInvariant() + " File" : "File",
                        IsPrintable = PrintableExtensions.Contains(extension)
                    };
                }

                public static FileTypeInfo ResolveDrive() => new FileTypeInfo { TypeDescription = "Drive" };

                public static FileTypeInfo ResolveFolder(Guid knownFolderId) => new FileTypeInfo { TypeDescription = "Folder" };
            }
        }
    }
}
