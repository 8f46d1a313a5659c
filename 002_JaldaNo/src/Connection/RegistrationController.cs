using Abstractions;
using GalroLio.Common;
using System;
using System.Threading;

namespace Connection
{
    /// <summary>
    /// Lets a caller block until the server reports its backup agent registered, or until the wait
    /// times out.
    /// </summary>
    public class RegistrationController
    {
        private const string ComponentName = "ServerRegistrationController";

        /// <summary>
        /// Seconds; multiplied by 1000 for WaitOne, so 180 means a 180000 ms wait. Being static, a
        /// change affects every instance.
        /// </summary>
        public static int WaitTimeoutSeconds = 180;

        private ManualResetEvent readySignal;

        private bool isReady;

        private bool isFailed;

        private readonly SioState initialState;

        public bool IsReady()
        {
            return isReady;
        }

        private void SetReady(bool value)
        {
            isReady = value;
        }

        public bool IsFailed()
        {
            return isFailed;
        }

        private void SetFailed(bool value)
        {
            isFailed = value;
        }

        public RegistrationController(SioState state)
        {
            initialState = state;
            // Starts unset so WaitForReady blocks until Signal is called.
            readySignal = new ManualResetEvent(initialState: false);
            // An agent that is already installed needs no wait, so the signal is set at once.
            if (state == SioState.Installed)
            {
                Signal(ready: true, failed: false);
            }
        }

        public bool WaitForReady()
        {
            try
            {
                // Null after CloseSignal; the wait then reports false without blocking.
                if (readySignal == null)
                {
                    return false;
                }
                // True if signalled in time, false on timeout. Callers read IsReady and IsFailed
                // to learn the outcome.
                return readySignal.WaitOne(WaitTimeoutSeconds * 1000);
            }
            catch (Exception ex)
            {
                Log.Trace("ServerRegistrationController.Wait", ex);
                // Any exception from the wait is logged and reported as signalled rather than as a
                // timeout.
                return true;
            }
        }

        public void OnStateChanged(SioState state)
        {
            // Only reacts when the agent was not installed at construction; any other starting
            // state ignores later changes.
            switch (initialState)
            {
                case SioState.NotInstalled or SioState.Uninstalling or SioState.UninstallFailed:
                    if (state == SioState.Installed)
                    {
                        Signal(ready: true, failed: false);
                    }
                    if (state == SioState.NotInstalled)
                    {
                        // Returning to NotInstalled still releases the waiter, but with IsReady
                        // false.
                        Signal(ready: false, failed: false);
                    }
                    break;
            }
        }

        public void Signal(bool ready, bool failed)
        {
            // Flags are set before the event so a released waiter reads the new values.
            SetReady(ready);
            SetFailed(failed);
            readySignal?.Set();
        }

        public void CloseSignal()
        {
            readySignal?.Close();
            readySignal = null;
        }
    }
}
