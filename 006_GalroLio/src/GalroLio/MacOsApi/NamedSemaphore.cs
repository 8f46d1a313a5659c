/*
 * Wraps a POSIX named semaphore identified by _name, calling sem_open, sem_wait, sem_trywait,
 * sem_post, sem_close and sem_unlink through the PosixSemaphore bindings. Create must run before
 * Wait, TryWait, Post or Close, because _semaphoreId stays -1 until then. Errors are passed to
 * ObjHelper.CheckCondition with the errno value and its message. TryWait throws MacOsApiException
 * directly, and Unlink only reports a warning.
 */
#region

using System.Runtime.InteropServices;
using GalroLio.MacOsApi.LibC;

#endregion

namespace GalroLio.MacOsApi;

public class NamedSemaphore
{
    #region Public section

    public NamedSemaphore(string name)
    {
        this._name = name;
    }

    public void Create()
    {
        // Removing any existing name first makes sem_open create a fresh semaphore with count 1,
        // instead of reopening an old one with whatever count it held; a missing name is not
        // reported.
        Unlink(true);
        // Initial count is 1, so the first Wait succeeds immediately. The permission argument is
        // octal 0666 (read-write for all), written in hex.
        _semaphoreId = PosixSemaphore.chSemaphoreCreate(_name, /*O_CREAT*/0x0200, /*0666*/0x1B6,
            1);
        ObjHelper.CheckCondition(_semaphoreId != -1,
            $"sem_open({_name}) error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
    }

    public void Wait()
    {
        ObjHelper.CheckCondition(PosixSemaphore.chSemaphoreWait(_semaphoreId) == 0,
            $"sem_wait({_name}) error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
    }

    public bool TryWait()
    {
        // Returns true if the count was decremented, false if it was already zero, and throws on
        // any other error.
        if (PosixSemaphore.chSemaphoreTryWait(_semaphoreId) == 0)
        {
            return true;
        }

        if (Marshal.GetLastPInvokeError() == 0x23 /*EAGAIN*/)
        {
            return false;
        }

        throw new MacOsApiException(
            $"sem_trywait({_name}) error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
    }

    public void Post()
    {
        ObjHelper.CheckCondition(PosixSemaphore.chSemaphorePost(_semaphoreId) == 0,
            $"sem_post({_name}) error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
    }

    public void Close()
    {
        ObjHelper.CheckCondition(PosixSemaphore.chSemaphoreClose(_semaphoreId) == 0,
            $"sem_close({_name}) error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
    }

    public void Unlink(bool skipError = false)
    {
        if (PosixSemaphore.chSemaphoreUnlink(_name) != 0)
        {
            if (!skipError)
            {
                ExHelper.HandleWarning("NamedSemaphore.Unlink",
                    $"sem_unlink({_name}) error {Marshal.GetLastPInvokeError()}: {Marshal.GetLastPInvokeErrorMessage()}");
            }
        }
    }

    #endregion

    #region Auxiliary functions

    private const string ClsName = "NamedSemaphore";

    private readonly string _name;

    /// <summary>
    /// -1 marks a semaphore that has not been opened and matches the failure value checked in
    /// Create.
    /// </summary>
    private int _semaphoreId = -1;

    #endregion
}
