/*
 * Turns RaManagedSystem.UpdateAccountAsync into a blocking login call. It starts the update
 * without retries, waits on a ManualResetEvent until the first attempt's callback reports the
 * result and error, then frees the event. The event field is static and doubles as a busy marker,
 * so a second caller spins until it is null.
 */
#nullable enable
using System.Threading;
using GalroLio.CommonHelpers;

namespace JaldaNo
{
    public class RaServiceMsHelper
    {
        private static ManualResetEvent? _operationCompletedEvent;    // static !!!

        private class OperationResult
        {
            public bool Result = false;
            public string? Error = null;
        }

        private OperationResult? _updateAccountResult;

        public bool UpdateAccount(string userName, string password, out string? updateAccountError)
        {
            // Releases any caller still blocked on the previous event; that caller then frees it,
            // which ends the loop below.
            CancelOperation();      // Should exit ASAP

            // Wait for previous operation completion???
            while (_operationCompletedEvent != null)
            {
                CommonOsObjects.Kernel.ThreadSleep(50);
            }

            _operationCompletedEvent = new ManualResetEvent(false);
            _updateAccountResult = new OperationResult { };
            RaManagedSystem.Instance.UpdateAccountAsync(userName, password,
                                                        (result, error) =>
                                                            {
                                                                _updateAccountResult.Result = result;
                                                                _updateAccountResult.Error = error;

                                                                _operationCompletedEvent.Set();
                                                            }, false);
            // Returns once the callback or CancelOperation sets the event; after a cancel, the
            // result fields keep their defaults, false and null.
            _operationCompletedEvent.WaitOne();

            FreeOperationEvent();

            updateAccountError = _updateAccountResult.Error;
            return _updateAccountResult.Result;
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

        /// <summary>
        /// Nulling the static field is what ends another caller's wait loop.
        /// </summary>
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
