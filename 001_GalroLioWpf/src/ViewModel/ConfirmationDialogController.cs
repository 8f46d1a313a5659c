using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// One pending confirmation dialog for a client: Wait blocks until Completed, or until Abort
    /// when no abort delegate is set.
    /// </summary>
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class ConfirmationDialogController
    {
        public delegate void AbortDelegate();

        private ManualResetEvent _completedEvent;

        private AbortDelegate _abortDelegate;

        public readonly string ClientId;
        public readonly string DialogId;

        public ConfirmationDialogController(string clientId, string dialogId)
        {
            ClientId = clientId;
            DialogId = dialogId;
            _completedEvent = new ManualResetEvent(false);
        }

        public void SetAbortDelegate(AbortDelegate abortDelegate)
        {
            _abortDelegate = abortDelegate;
        }

        public void Wait()
        {
            if (_completedEvent != null)
            {
                try
                {
                    _completedEvent.WaitOne();
                }
                catch
                {   //exception may occur in the case the dialog window was closed
                }
            }
        }


        public void Completed()
        {
            if (_completedEvent != null)
            {
                try
                {
                    _completedEvent.Set();
                }
                catch
                {   //exception may occur in the case the dialog window was closed
                }
            }
        }

        public void Terminate()
        {
            if (_completedEvent != null)
            {
                try
                {
                    _completedEvent.Close();
                }
                catch
                {
                }
                // After Terminate, Wait and Completed do nothing, and so does Abort.
                _completedEvent = null;
            }

            _abortDelegate = null;
        }

        public void Abort()
        {
            // With a delegate set, Abort leaves the event unset; a waiter is released only if the
            // delegate leads to Completed.
            if (_abortDelegate != null)
            {
                _abortDelegate();
            }
            else
            {
                Completed();
            }
        }
    }

    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class ConfirmationDialogControllers
    {
        public ConfirmationDialogController Add(string clientId, string dialogId)
        {
            // Empty dialog ids give null; Remove accepts that null.
            if (string.IsNullOrEmpty(dialogId))
            {
                return null;
            }

            // The previous controller with the same IDs is aborted but stays listed until Remove,
            // so duplicates can coexist.
            Abort(clientId, dialogId);

            var c = new ConfirmationDialogController(clientId, dialogId);
            _controllers.Add(c);
            return c;
        }

        public void Remove(ConfirmationDialogController controller)
        {
            if (controller == null)
            {
                return;
            }

            try
            {
                controller.Terminate();
                _controllers.Remove(controller);
            }
            catch
            {
            }
        }

        public void AbortDead(List<string> liveClientIds)
        {
            // ToList snapshots the matches so the list may change during the aborts without
            // breaking the loop.
            foreach (var item in _controllers.Where(item => !liveClientIds.Contains(item.ClientId)).ToList())
            {
                item.Abort();
            }
        }

        public void Abort(string clientId, string dialogId)
        {
            // Only the most recent match is aborted; earlier ones were aborted when it was added.
            _controllers.LastOrDefault(item => item.ClientId == clientId && item.DialogId == dialogId)?.Abort();
        }

        private readonly List<ConfirmationDialogController> _controllers = new List<ConfirmationDialogController>();
    }
}
