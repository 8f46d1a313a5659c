/*
 * Server-side counterpart of the client UI. It stores the client id and owner at construction and
 * hands the owner and transfer control to the base class. On close it shuts only the progress
 * dialogs, because it has no extended dialog. SetFileTransferControl also registers this object as
 * the control's events handler.
 */
using GalroLio.FileTransfer;

namespace GalroLio.Wpf
{
    [System.Reflection.Obfuscation]
    public class FileTransferUiServer : FileTransferUiBase
    {
        private const string ClsName = "FileTransferUiServer";
        private readonly IFileTransferUiServerEventsHandler _owner;
        private IFileTransferControlBase _fileTransferControl;

        public FileTransferUiServer(string clientId, IFileTransferUiServerEventsHandler owner)
        {
            this._owner = owner;
            this.SetClientId(clientId);
        }

        protected override IFileTransferUiEventsHandlerBase GetOwner()
        {
            return this._owner;
        }

        public void SetFileTransferControl(IFileTransferControlBase fileTransferControl)
        {
            this._fileTransferControl = fileTransferControl;
            this._fileTransferControl.SetEventsHandler(this);
        }

        protected override IFileTransferControlBase GetFileTransferControl()
        {
            return this._fileTransferControl;
        }

        protected override void CloseDialogs()
        {
            this.CloseProgressDialogs();
        }
    }
}
