using System;
using GalroLio.MacOsApi.CoreFoundation;
using GalroLio.MacOsApi.IOKit;

#pragma warning disable 1591


namespace GalroLio.MacOsApi;

/// <summary>
/// Subscribes to sleep/wake events
/// </summary>
public class SleepWakeNotifications
{
    /// <summary>
    /// Whether the system may go to sleep; set on each sleep query and may be cleared by the handler
    /// </summary>
    public bool SleepModeEnabled;

    public delegate void OnNotificationDelegate(IO.IOKitCommonMessage message);

    private const string ClassName = "SleepWakeNotifications";

    /// <summary>
    /// Caller-provided notification delegate
    /// </summary>
    private OnNotificationDelegate callback;

    /// <summary>
    /// Called when low-level notifications occur
    /// </summary>
    private IO.IOServiceInterestCallback powerCallback;

    /// <summary>
    /// Root power port connection
    /// </summary>
    private uint rootPort;

    /// <summary>
    /// Port handle
    /// </summary>
    private nint notifyPort;

    /// <summary>
    /// Run loop notification source
    /// </summary>
    private nint runLoopSource = IntPtr.Zero;

    /// <summary>
    /// Native buffer receiving the notifier
    /// </summary>
    private PinnedPointer notifierBuffer;

    /// <summary>
    /// Guards subscription changes
    /// </summary>
    private readonly object syncRoot = new object();

    private bool sourceAdded;

    private bool subscribed;

    /// <summary>
    /// Subscribes to sleep/wake notifications
    /// </summary>
    public void Subscribe(OnNotificationDelegate handler)
    {
        lock (syncRoot)
        {
            if (subscribed)
            {
                return;
            }
            subscribed = true;
            string nf = $"{ClassName}.Subscribe";
            callback = handler;
            powerCallback = OnPowerNotification;
            notifierBuffer = new PinnedPointer(4);
            nint runLoopMode = IntPtr.Zero;
            try
            {
                rootPort = IO.IORegisterForSystemPower(IntPtr.Zero, out notifyPort, powerCallback, notifierBuffer.Ptr);
                // A zero root port means registration failed; the rest is skipped and only logged.
                ObjHelper.CheckCondition(rootPort != 0, "IORegisterForSystemPower failed");
                runLoopSource = IO.IONotificationPortGetRunLoopSource(notifyPort);
                ObjHelper.CheckReference(runLoopSource, "IONotificationPortGetRunLoopSource failed");
                runLoopMode = CFStringHelper.CreateCfStringAscii("kCFRunLoopDefaultMode");
                // Notifications are delivered through the main run loop, so they arrive only while
                // that loop runs.
                CFRunLoop.CFRunLoopAddSource(CFRunLoop.CFRunLoopGetMain(), runLoopSource, runLoopMode);
                sourceAdded = true;
            }
            catch (Exception ex)
            {
                ExHelper.HandleError(nf, ex);
            }
            finally
            {
                // Releases the mode string created above in every case; nothing is released when
                // creation did not happen.
                ObjHelper.Release(runLoopMode);
            }
        }
    }

    /// <summary>
    /// Function called from low-level notifier
    /// </summary>
    /// <param name="refCon">Passed-through CForm void*</param>
    /// <param name="service">The service port</param>
    /// <param name="messageType">Notification content</param>
    /// <param name="messageArgument">Argument provided by the operating system</param>
    private void OnPowerNotification(nint refCon, uint service, uint messageType, nint messageArgument)
    {
        IO.IOKitCommonMessage message = IO.ToIOKitCommonMessage(messageType);
        // SleepModeEnabled is reset to true before each sleep query so a handler must clear it again
        // each time to block sleep.
        if (message == IO.IOKitCommonMessage.kIOMessageCanSystemSleep)
        {
            SleepModeEnabled = true;
        }
        // The handler runs before the answer is sent, which lets it change SleepModeEnabled for this
        // query.
        callback?.Invoke(message);
        if (message == IO.IOKitCommonMessage.kIOMessageCanSystemSleep)
        {
            // Every CanSystemSleep query must be answered with allow or cancel, or the system
            // waits before sleeping.
            OnSleepModeRequest(messageArgument.ToInt64());
        }
    }

    private void OnSleepModeRequest(long notificationId)
    {
        string nf = $"{ClassName}.OnSleepModeRequest";
        Logger.Info(nf + ": " + $"sleep mode enabled={SleepModeEnabled}");
        IO.IOReturn ioReturn;
        string answerCall;
        if (SleepModeEnabled)
        {
            answerCall = "IOAllowPowerChange";
            ioReturn = IO.ToIOReturn(IO.IOAllowPowerChange(rootPort, notificationId));
        }
        else
        {
            answerCall = "IOCancelPowerChange";
            ioReturn = IO.ToIOReturn(IO.IOCancelPowerChange(rootPort, notificationId));
        }
        if (ioReturn != IO.IOReturn.Success)
        {
            ExHelper.HandleWarning(nf, $"{answerCall} error {ioReturn}");
        }
    }

    /// <summary>
    /// Stops the notifications
    /// </summary>
    public void Unsubscribe()
    {
        lock (syncRoot)
        {
            if (!subscribed)
            {
                return;
            }
            subscribed = false;
            string nf = $"{ClassName}.Unsubscribe";
            if (runLoopSource != IntPtr.Zero)
            {
                nint runLoopMode = IntPtr.Zero;
                // Only a source that was actually added is removed; a failed Subscribe may have a
                // source that never reached the run loop.
                if (sourceAdded)
                {
                    try
                    {
                        runLoopMode = CFStringHelper.CreateCfStringAscii("kCFRunLoopDefaultMode");
                        CFRunLoop.CFRunLoopRemoveSource(CFRunLoop.CFRunLoopGetMain(), runLoopSource, runLoopMode);
                    }
                    catch (Exception ex)
                    {
                        ExHelper.HandleWarning(nf + ".1", ex);
                    }
                    sourceAdded = false;
                }
                // Releases the mode string; a zero handle is skipped.
                ObjHelper.Release([runLoopMode]);
                runLoopSource = IntPtr.Zero;
            }
            // Each teardown step has its own try so one failure does not stop the rest from being
            // released.
            try
            {
                IO.IOReturn ioReturn = IO.ToIOReturn(IO.IODeregisterForSystemPower(notifierBuffer.Ptr));
                ObjHelper.CheckCondition(ioReturn == IO.IOReturn.Success, $"IODeregisterForSystemPower error {ioReturn}");
            }
            catch (Exception ex)
            {
                ExHelper.HandleWarning(nf + ".2", ex);
            }
            try
            {
                int closeResult = IO.IOServiceClose(rootPort);
                ObjHelper.CheckCondition(closeResult == 0, $"IOServiceClose error {closeResult}");
            }
            catch (Exception ex)
            {
                ExHelper.HandleWarning(nf + ".3", ex);
            }
            try
            {
                IO.IONotificationPortDestroy(notifyPort);
            }
            catch (Exception ex)
            {
                ExHelper.HandleWarning(nf + ".4", ex);
            }
            // The buffer is disposed last because deregistration above reads the notifier from it.
            if (notifierBuffer != null)
            {
                notifierBuffer.Dispose();
                notifierBuffer = null;
            }
            callback = null;
        }
    }

    public void Release()
    {
        Unsubscribe();
    }
}
