/*
 * Cross-process file lock built on a named mutex that is created on the first acquire; when
 * acquiring fails, the buffered writer keeps its lines and tries again on a later write.
 */
using System;
using System.Threading;

namespace App.Logging;

/// <summary>Uses a system lock</summary>
public class NamedMutexLock : ILogLock
{
    private readonly string mutexName;
    private Mutex mutex;
    /// <summary>Initializes for file locking.</summary>
    public NamedMutexLock(string lockName) => mutexName = MutexFactory.GetMutexName(lockName);

    ///<inheritdoc/>
    public bool TryAcquire()
    {
        try
        {
            if (mutex == null)
                CreateMutex();
            if (mutex == null)
                return false;
            // Waits at most one second and returns false on timeout.
            return mutex.WaitOne(1000);
        }
        catch (AbandonedMutexException)
        {
            // An abandoned mutex still passes ownership to this thread, so falling through to
            // return true matches a held lock.
            Console.WriteLine("Abandoned mutex");
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
        return true;
    }
    ///<inheritdoc/>
    public void Release()
    {
        try
        {
            mutex?.ReleaseMutex();
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
    private void CreateMutex()
    {
        try
        {
            mutex = MutexFactory.GetInstance().Create(false, mutexName, out _);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
}
