using Connection;
using System.Threading;

namespace Abstractions
{
    public class BlockingAuthenticator
    {
        /// <summary>Shared operation witness</summary>
        private static ManualResetEvent pendingOperation;
        /// <summary>Gets the witness</summary>
        private AuthResult result;

        /// <summary>Triggers a wait for an operation.</summary>
        public bool Authenticate(string login, string password, out string message)
        {
            // Cancel any pending
            SignalCompletion();

            // Wait until previous operation completes
            while (pendingOperation != null)
            {
                C.ActivityMonitor.e().A(50);
            }
            pendingOperation = new ManualResetEvent(false);
            result = new AuthResult();

            // Invoke opration and wait
            ManagedSystemController.Instance.StartSessionAsync(login, password, OnUpdateCompete, false);
            // If the session is superseded before the first attempt reports, this wait ends only
            // when a later SignalCompletion call sets the event.
            pendingOperation.WaitOne();
            ReleaseWait();

            // Get and complete operation result
            message = result.Message;
            return result.Success;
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

        /// <summary>Updates the witness.</summary>
        private void OnUpdateCompete(bool success, string message)
        {
            result.Success = success;
            result.Message = message;
            pendingOperation.Set();
        }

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
