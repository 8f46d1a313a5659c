using GalroLio.FileTransfer;
using Xunit;

namespace GalroLio.Tests;

/// <summary>
/// The file browser's listing (FileTransferUiClient.ListDirectory for the local pane): a ListDirectoryRequest
/// answered by DirectoryHelper over FileSystemAccessor.
/// </summary>
public class FileTransferTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("ft-").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private static FileTransferEnums.ErrorCode List(ListDirectoryRequest request, out List<FileSystemItem> items, out string error) =>
        new DirectoryHelper(new FileSystemAccessor()).OnListDirectoryRequest(0, request, out items, out error);

    [Fact]
    public void AFolderIsListedWithTypesAndSizesAfterTheRequestsCreationAndDeletion()
    {
        Directory.CreateDirectory(Path.Combine(_dir, "sub"));
        File.WriteAllText(Path.Combine(_dir, "a.txt"), "hello");
        File.WriteAllText(Path.Combine(_dir, "old.txt"), "x");

        var code = List(new ListDirectoryRequest { DirectoryName = _dir, NewDirectoryName = "new", DeleteItemNames = ["old.txt"] },
            out var items, out var error);

        Assert.Equal(FileTransferEnums.ErrorCode.None, code);
        Assert.Null(error);
        Assert.True(Directory.Exists(Path.Combine(_dir, "new")));
        Assert.Equal(["new", "sub", "a.txt"], items.Select(i => i.Name).OrderBy(n => n.Contains('.')).ThenBy(n => n));
        Assert.All(items.Where(i => i.Name != "a.txt"), i => Assert.Equal(FileTransferEnums.ItemType.Folder, i.Type));
        var file = items.Single(i => i.Name == "a.txt");
        Assert.Equal(FileTransferEnums.ItemType.File, file.Type);
        Assert.Equal(5, file.Size);
        // Folders come before files.
        Assert.Equal("a.txt", items.Last().Name);
    }

    [Fact]
    public void AMissingFolderIsReportedNotFound()
    {
        var code = List(new ListDirectoryRequest { DirectoryName = Path.Combine(_dir, "missing") }, out var items, out var error);

        Assert.Equal(FileTransferEnums.ErrorCode.NotFound, code);
        Assert.Null(items);
        Assert.False(string.IsNullOrEmpty(error));
    }

    [Fact]
    public void AKnownFolderIsListedByItsIdAndTheTopLevelHoldsIt()
    {
        var downloads = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        var created = !Directory.Exists(downloads);
        Directory.CreateDirectory(downloads);
        try
        {
            Assert.Equal(FileTransferEnums.ErrorCode.None, List(new ListDirectoryRequest(), out var root, out _));
            Assert.Contains(root, i => i.Type == FileTransferEnums.ItemType.Drive);
            var request = new ListDirectoryRequest { KnownFolderId = root.Single(i => i.Name == "Downloads").KnownFolderId };

            Assert.Equal(FileTransferEnums.ErrorCode.None, List(request, out _, out _));
            Assert.Equal(downloads, request.DirectoryName);
        }
        finally
        {
            if (created) Directory.Delete(downloads);
        }
    }
}
