namespace GalroLio.Wpf
{
    /// <summary>
    /// The owner of the host side's file transfer dialogs (FileTransferUiServer): the main window.
    /// </summary>
    [System.Reflection.Obfuscation]
    public interface IFileTransferUiServerEventsHandler : IFileTransferUiEventsHandlerBase
    {
    }
}
