namespace Abstractions
{
    using System.Threading;
    using JaldaNo;

    /// <summary>
    /// State of one async install, shared between the install task, its timeout continuation and
    /// later polls.
    /// </summary>
    public class PendingAsyncCall
    {
        public readonly CancellationTokenSource CancellationSource = new CancellationTokenSource();

        public bool IsCompleted;
        public MbsExecuteCommandResult Result;
        public string ProgressState;

        public void Complete(MbsExecuteCommandResult aResult)
        {
            this.IsCompleted = true;
            this.Result = aResult;
            // Progress is cleared when the call finishes, so only the final Result is reported
            // from then on.
            this.ProgressState = null;
            // Cancelling ends every pending delay at once, so waiting pollers get the final result
            // right away.
            CancellationSource.Cancel();
        }
    }
}
