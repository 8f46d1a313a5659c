/*
 * Relays file transfer item events to the command channel. A file transfer control is attached
 * through SetFileTransferControl, which registers this object as that control's event handler.
 * Item events then come back through OnFileItemEvent. That method packs the client id, task info
 * and file item info into one payload and sends it as OUT-FT-F-EVENT. The other callbacks have
 * empty bodies.
 */
using System;
using GalroLio.Common.Server;
using GalroLio.CommonHelpers;
using GalroLio.FileTransfer;
using System.Collections.Generic;

namespace JaldaNo.Server
{
    public class ServerFileTransferEventsHandler : GalroLio.Common.Server.FileTransferProxyBase, IFileTransferCoreOwnerEventsHandler,
        IFileTransferEventsHandler, IFileTransferSioOwnerEventsHandlerBase
    {
        /// <summary>
        /// Stays null until SetFileTransferControl is called.
        /// </summary>
        public IFileTransferControlBase FileTransferControl { get; private set; }

        public ServerFileTransferEventsHandler(string clientId, ServerProxyBase.SendCommandDelegate sendCommand)
            : base(clientId, sendCommand)
        {
        }

        public void SetFileTransferControl(IFileTransferControlBase fileTransferControl)
        {
            FileTransferControl = fileTransferControl;
            // The assignment must come first, because the call goes through the property.
            FileTransferControl.SetEventsHandler(this);
        }

        public void OnDirectoryList(string directoryName, Guid knownFolderId,
            FileTransferEnums.ErrorCode errorCode, string errorDescription, List<FileSystemItem> fileSystemItems)
        {
        }

        public void OnFileItemEvent(TransferFileItem transferFileItem)
        {
            var args = new ByteArrayBuilder();
            // The client id is written with typeof(byte) as the encoding argument, while the two
            // info strings below use typeof(int).
            args.AppendString(ClientId, typeof(byte)); // Client ID
            args.AppendString(transferFileItem.Task.ToTransferTaskInfo().ToString(), typeof(int));
            args.AppendString(transferFileItem.ToTransferFileItemInfo().ToString(), typeof(int));

            // Send event
            SendCommand.Invoke("OUT-FT-F-EVENT", args.Data(), null);
        }

        public void OnFileItemEventLite(TransferTaskInfo transferTask, TransferFileItemInfo transferFileItem)
        {
        }

        public void OnFileTransferSendRequestError(string clientId, string error)
        {
        }
    }
}
