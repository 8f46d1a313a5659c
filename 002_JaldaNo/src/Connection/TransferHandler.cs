using System;
using System.Collections.Generic;
using GalroLio.Common;
using GalroLio.FileTransfer;
using c;
using f;
using g;

namespace Connection
{
    /// <summary>
    /// Forwards file-transfer progress as outgoing events and holds the transfer state most
    /// recently applied.
    /// </summary>
    public class TransferHandler : ITransferNotifier, ITransferStateful, ITransferObserver, ITransferCallback
    {
        private ITransferState currentState;

        public ITransferState GetCurrentState()
        {
            return currentState;
        }

        private void SetCurrentState(ITransferState state)
        {
            currentState = state;
        }

        public TransferHandler(string name, TransferSessionBase.SessionOptions options)
            : base(name, options)
        {
        }

        public void ApplyState(ITransferState state)
        {
            SetCurrentState(state);
            // The state is stored before it is handed this observer, so GetCurrentState already
            // returns the new state if the state calls back at once.
            GetCurrentState().A((ITransferObserver)this);
        }

        public void HandleTransferError(string sessionId, Guid taskId, FileTransferEnums.ErrorCode errorCode, string message, List<FileSystemItem> items)
        {
        }

        public void RaiseTransferFileEvent(TransferFileItem item)
        {
            EventPayload payload = new EventPayload();
            payload.A(aok, typeof(byte));
            payload.A(item.Task.f().ToString(), typeof(int));
            payload.A(item.ToTransferFileItemInfo().ToString(), typeof(int));
            // Each file item becomes one "OUT-FT-F-EVENT" message; the three values are added to
            // the payload in this order before it is sent.
            ajQ.Invoke("OUT-FT-F-EVENT", payload.a(), null);
        }

        public void HandleItemInfo(ITransferInfo info, TransferFileItemInfo itemInfo)
        {
            
        }

        public void HandleMessage(string name, string value)
        {
            
        }
    }
}
