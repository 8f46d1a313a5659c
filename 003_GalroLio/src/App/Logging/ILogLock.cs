namespace App.Logging;

/// <summary>Used to specify the locking mechanism for multi thread environments.</summary>
public interface ILogLock
{
    /// <summary>Waits until possible to write to log file and returns true if lock is configured.</summary>
    bool TryAcquire();
    /// <summary>Releases lock.</summary>
    void Release();
}
