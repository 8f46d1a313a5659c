using System;

namespace Abstractions
{
    /// <summary>
    /// Transfer lifecycle control with add/remove pairs for each lifecycle notification; a handler
    /// added through one Add call is removed through the matching Remove.
    /// </summary>
    public interface ITransferEvents
    {
        void Start();

        void Stop();

        void AddStarted(EventHandler handler);

        void RemoveStarted(EventHandler handler);

        void AddStopped(EventHandler handler);

        void RemoveStopped(EventHandler handler);

        void AddCancelRequested(CancelRequestHandler handler);

        void RemoveCancelRequested(CancelRequestHandler handler);

        void AddPaused(EventHandler handler);

        void RemovePaused(EventHandler handler);

        void AddResumed(EventHandler handler);

        void RemoveResumed(EventHandler handler);

        void AddFailed(EventHandler handler);

        void RemoveFailed(EventHandler handler);

        void Pause();

        void Continue();
    }
}
