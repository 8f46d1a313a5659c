using App.Interop;
using CoreFoundation;

#pragma warning disable 1591


namespace App.SystemEvents;

/// <summary>
/// Subscribes to sleep/wake events
/// </summary>
public class SleepWakeMonitor
{
    /// <summary>
    /// Whether the system may go to sleep; set on each sleep query and may be cleared by the handler
    /// </summary>
    public bool SleepAllowed;

    public delegate void SleepMessageHandler(Bp.IOKitCommonMessage p0);

    private const string ClassName = "SleepWakeNotifications";

    /// <summary>
    /// Caller-provided notification delegate
    /// </summary>
    private SleepMessageHandler callback;

    /// <summary>
    /// Called when low-level notifications occur
    /// </summary>
    private Bp.af powerCallback;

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
    private NativeBuffer notifierBuffer;

    /// <summary>
    /// Guards subscription changes
    /// </summary>
    private readonly object syncRoot = new object();

    private bool sourceAdded;

    private bool subscribed;

    /// <summary>
    /// Subscribes to sleep/wake notifications
    /// </summary>
    public void Subscribe(SleepMessageHandler handler)
    {
        lock (syncRoot)
        {
            if (subscribed)
            {
                return;
            }
            subscribed = true;
            string text = "SleepWakeNotifications.Subscribe";
            callback = handler;
            powerCallback = OnPowerNotification;
            notifierBuffer = new NativeBuffer(4);
            nint intPtr = IntPtr.Zero;
            try
            {
                rootPort = Bp.A(IntPtr.Zero, out notifyPort, powerCallback, notifierBuffer.pk);
                // A zero root port means registration failed; the rest is skipped and only logged.
                NativeGuard.Require(rootPort != 0, "IORegisterForSystemPower failed");
                runLoopSource = Bp.a(notifyPort);
                NativeGuard.AssertValid(runLoopSource, "IONotificationPortGetRunLoopSource failed");
                intPtr = NativeStrings.A("kCFRunLoopDefaultMode");
                // Notifications are delivered through the main run loop, so they arrive only while
                // that loop runs.
                CfRunLoopNative.AddSource(CfRunLoopNative.GetMain(), runLoopSource, intPtr);
                sourceAdded = true;
            }
            catch (Exception ex)
            {
                ErrorLogger.A(text, ex);
            }
            finally
            {
                // Releases the mode string created above in every case; nothing is released when
                // creation did not happen.
                NativeGuard.ReleaseIfValid(intPtr);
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
        Bp.IOKitCommonMessage iOKitCommonMessage = Bp.ToIOKitCommonMessage(messageType);
        // SleepAllowed is reset to true before each sleep query so a handler must clear it again
        // each time to block sleep.
        if (iOKitCommonMessage == Bp.IOKitCommonMessage.CanSystemSleep)
        {
            SleepAllowed = true;
        }
        // The handler runs before the answer is sent, which lets it change SleepAllowed for this
        // query.
        callback?.Invoke(iOKitCommonMessage);
        if (iOKitCommonMessage == Bp.IOKitCommonMessage.CanSystemSleep)
        {
            // Every CanSystemSleep query must be answered with allow or cancel, or the system
            // waits before sleeping.
            OnSleepModeRequest(messageArgument.ToInt64());
        }
    }

    private void OnSleepModeRequest(long notificationId)
    {
        string text = "SleepWakeNotifications.OnSleepModeRequest";
        ErrorLogger.B(text, $"sleep mode enabled={SleepAllowed}");
        Bp.IOReturn iOReturn;
        string text2;
        if (SleepAllowed)
        {
            text2 = "IOAllowPowerChange";
            iOReturn = Bp.A(Bp.A(rootPort, notificationId));
        }
        else
        {
            text2 = "IOCancelPowerChange";
            iOReturn = Bp.A(Bp.a(rootPort, notificationId));
        }
        if (iOReturn != Bp.IOReturn.Success)
        {
            ErrorLogger.a(text, $"{text2} error {iOReturn}");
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
            string text = "SleepWakeNotifications.Unsubscribe";
            if (runLoopSource != IntPtr.Zero)
            {
                nint intPtr = IntPtr.Zero;
                // Only a source that was actually added is removed; a failed Subscribe may have a
                // source that never reached the run loop.
                if (sourceAdded)
                {
                    try
                    {
                        intPtr = NativeStrings.A("kCFRunLoopDefaultMode");
                        CfRunLoopNative.RemoveSource(CfRunLoopNative.GetMain(), runLoopSource, intPtr);
                    }
                    catch (Exception ex)
                    {
                        ErrorLogger.a(text + ".1", ex);
                    }
                    sourceAdded = false;
                }
                // Releases the mode string; a zero handle is skipped.
                NativeGuard.ReleaseAll(new SingleItemList<nint>(intPtr));
                runLoopSource = IntPtr.Zero;
            }
            // Each teardown step has its own try so one failure does not stop the rest from being
            // released.
            try
            {
                Bp.IOReturn iOReturn = Bp.A(Bp.A(notifierBuffer.pk));
                NativeGuard.Require(iOReturn == Bp.IOReturn.Success, $"IODeregisterForSystemPower error {iOReturn}");
            }
            catch (Exception ex2)
            {
                ErrorLogger.a(text + ".2", ex2);
            }
            try
            {
                int num = Bp.A(rootPort);
                NativeGuard.Require(num == 0, $"IOServiceClose error {num}");
            }
            catch (Exception ex3)
            {
                ErrorLogger.a(text + ".3", ex3);
            }
            try
            {
                Bp.B(notifyPort);
            }
            catch (Exception ex4)
            {
                ErrorLogger.a(text + ".4", ex4);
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
