/*
 * Lets a caller block until registration succeeds or fails, or until a timeout. A ManualResetEvent
 * is signalled by Complete, which is called directly, from the constructor when already connected,
 * or from OnStateChanged when the connection state changes. Wait blocks on that event. Done
 * releases it, and later Complete calls are then ignored and Wait returns false.
 */
using GalroLio.Common;
using System;
using System.Threading;

namespace JaldaNo.Server
{
    public class ServerRegistrationController
    {
        private const string ClsName = "ServerRegistrationController";
    
        /// <summary>
        /// Static, so changing it affects every instance; the default 180 becomes a 180000 ms wait.
        /// </summary>
        public static int TimeoutSeconds = 180;

        private ManualResetEvent _completedEvent;
        private readonly SioState _initialState;

        public bool Result { get; private set; }
        public bool CancellationContext { get; private set; }

		public ServerRegistrationController(SioState initialState)
        {
            _initialState = initialState;

            _completedEvent = new ManualResetEvent(false);

            if (initialState == SioState.Connected)
            {
                // Already registered and connected
                Complete(true, false);
            }
        }

        public bool Wait()
        {
            try
            {
                if (_completedEvent == null)
                {
                    return false;
                }

                // Returns false if the timeout passes before Complete is called. Because the event
                // is manual-reset, a Complete made before Wait still makes Wait return true at
                // once.
                return _completedEvent.WaitOne(TimeoutSeconds * 1000);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.Wait", ex);
                return true;
            }
        }

        public void OnStateChanged(SioState newState)
        {
            // Only starting states of NoValidId, Disconnected or Failed react. Within these,
            // reaching Connected completes with success and reaching NoValidId completes with
            // failure. Any other new state leaves the wait pending.
            switch (_initialState)
            {
                case SioState.NoValidId:
                case SioState.Disconnected:
                case SioState.Failed:
                    if (newState == SioState.Connected)
                    {
                        Complete(true, false);
                    }
                    if (newState == SioState.NoValidId)
                    {
                        Complete(false, false);
                    }
                    break;
            }
        }

        public void Complete(bool registered, bool cancellationContext)
        {
            // Result and CancellationContext are set before the event is signalled, so a waiter
            // that wakes reads the final values.
            Result = registered;
            CancellationContext = cancellationContext;
            _completedEvent?.Set();
        }

        public void Done()
        {
            _completedEvent?.Close();
            _completedEvent = null;
        }

    }
}
