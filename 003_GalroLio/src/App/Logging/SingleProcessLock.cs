namespace App.Logging;

/// <summary>No inter thread lock needed, select this when used only in main thread.</summary>
public class SingleProcessLock : ILogLock
{
    /// <summary>
    /// The check and the set are two separate steps, so this only excludes overlapping writes on
    /// one thread's path; it gives no mutual exclusion between threads.
    /// </summary>
    private volatile bool isLocked;

    ///<inheritdoc/>
    public bool TryAcquire()
    {
        if (isLocked) return false;
        isLocked = true;
        return true;
    }

    ///<inheritdoc/>
    public void Release() => isLocked = false;
}
