#nullable enable
using System.Threading;
using GalroLio.CommonHelpers;

namespace JaldaNo
{
    public class RaServiceMsHelper
    {
        /// <summary>
        /// Shared by all instances, so while it is set, UpdateAccount from any instance waits.
        /// </summary>
        private static ManualResetEvent? _operationCompletedEvent;    // static !!!

        private static readonly object _eventLock = new object();

        private class OperationResult
        {
            public bool Result = false;
            public string? Error = null;
        }

        private OperationResult? _updateAccountResult;

        /// <summary>
        /// Blocks until the first attempt reports back or CancelOperation fires; there are no
        /// retries. On cancel the result is false with no error.
        /// </summary>
        public bool UpdateAccount(string userName, string password, out string? updateAccountError)
        {
            // Releases only the waiting caller. The service-side request is cancelled by
            // WebRequestStart inside the new UpdateAccountAsync.
            CancelOperation();      // Should exit ASAP

            // Wait for previous operation completion???
            ManualResetEvent completedEvent;
            while (true)
            {
                lock (_eventLock)
                {
                    if (_operationCompletedEvent == null)
                    {
                        completedEvent = new ManualResetEvent(false);
                        _operationCompletedEvent = completedEvent;
                        break;
                    }
                }
                CommonOsObjects.Kernel.ThreadSleep(50);
            }

            var opResult = new OperationResult { };
            _updateAccountResult = opResult;
            // Not awaited; results arrive only through the callback.
            RaManagedSystem.Instance.UpdateAccountAsync(userName, password,
                                                        (result, error) =>
                                                            {
                                                                opResult.Result = result;
                                                                opResult.Error = error;

                                                                try
                                                                {
                                                                    completedEvent.Set();
                                                                }
                                                                catch
                                                                { }
                                                            }, false);
            completedEvent.WaitOne();

            // Nulling the event releases callers waiting in the loop above.
            FreeOperationEvent();

            updateAccountError = opResult.Error;
            return opResult.Result;
        }

        public void CancelOperation()
        {
            if (_operationCompletedEvent == null)
            {
                return;
            }

            try
            {
                _operationCompletedEvent.Set();
            }
            catch
            { }
        }

        private void FreeOperationEvent()
        {
            if (_operationCompletedEvent == null)
            {
                return;
            }

            try
            {
                _operationCompletedEvent.Close();
            }
            catch
            { }

            _operationCompletedEvent = null;
        }

        public bool IsAuthorized => RaManagedSystem.Instance.IsAuthorized;
    }
}
