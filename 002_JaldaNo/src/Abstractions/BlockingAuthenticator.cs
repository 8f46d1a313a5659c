using Connection;
using System.Threading;

namespace Abstractions
{
    public class BlockingAuthenticator
    {
        /// <summary>Shared operation witness</summary>
        private static ManualResetEvent pendingOperation;
        private static readonly object pendingLock = new object();
        /// <summary>Gets the witness</summary>
        private AuthResult result;

        /// <summary>Triggers a wait for an operation.</summary>
        public bool Authenticate(string login, string password, out string message)
        {
            // Cancel any pending
            SignalCompletion();

            // Wait until previous operation completes
            ManualResetEvent pending;
            while (true)
            {
                lock (pendingLock)
                {
                    if (pendingOperation == null)
                    {
                        pending = new ManualResetEvent(false);
                        pendingOperation = pending;
                        break;
                    }
                }
                C.ActivityMonitor.e().A(50);
            }
            var opResult = new AuthResult();
            result = opResult;

            // Invoke opration and wait; the callback updates only this call's event and result
            ManagedSystemController.Instance.StartSessionAsync(login, password, (success, msg) =>
            {
                opResult.Success = success;
                opResult.Message = msg;
                try
                {
                    pending.Set();
                }
                catch { }
            }, false);
            // If the session is superseded before the first attempt reports, this wait ends only
            // when a later SignalCompletion call sets the event.
            pending.WaitOne();
            ReleaseWait();

            // Get and complete operation result
            message = opResult.Message;
            return opResult.Success;
        }

        /// <summary>Signals a pending wait</summary>
        public void SignalCompletion()
        {
            if (pendingOperation == null)
            {
                return;
            }
            try
            {
                pendingOperation.Set();
            }
            catch { }
        }

        private void ReleaseWait()
        {
            if (pendingOperation == null)
            {
                return;
            }
            try
            {
                pendingOperation.Close();
            }
            catch { }
            pendingOperation = null;
        }

        /// <summary>True if connected, else false.</summary>
        public bool IsConnected =>
            ManagedSystemController.Instance.IsRegistered;

        /// <summary>Condensed shared sync arguments.</summary>
        private class AuthResult
        {
            /// <summary>Operation error message.</summary>
            public string Message;
            /// <summary>Operation success.</summary>
            public bool Success = false;
        }
    }
}
