/*
 * Turns the system's loginwindow and session-agent Darwin notifications into (Type, Status) pairs
 * delivered to a caller's handler. Subscribe registers one DarwinNotificationObserver per name in
 * EventNames, and all of them share OnItemNotification. That method maps the name's position to a
 * RawLoginEvent and derives a status from it. For cancel and no-return events it reuses the type
 * of the last initiating event held in lastEvent, then hands the pair to the handler on a new
 * thread. Subscribe and Unsubscribe hold syncRoot and check the subscribed flag, so a repeated
 * call is ignored.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace GalroLio.MacOsApi;

/// <summary>
/// Notifies when user logs out or simply the user's logout procedure is cancelled. A 'status' flag is provided in the notification. 
/// </summary>
public class LoginWindowNotifications
{
    [Obfuscation]
    public enum Type
    {
        Unknown,
        SHUTDOWN_INITIATED,
        RESTART_INITIATED,
        LOGOUT_INITIATED,
        Lock,
        Unlock
    }

    [Obfuscation]
    public enum Status
    {
        Unknown,
        Initiated,
        Cancelled,
        COMPLETED
    }

    private enum RawLoginEvent
    {
        NoEvent = -1,
        ShutdownInitiated,
        RestartInitiated,
        LogoutInitiated,
        LogoutCancelled,
        LogoutNoReturn,
        ScreenLocked,
        ScreenUnlocked
    }

    public delegate void OnNotificationDelegate(Type type, Status status);

    private const string ClassName = "LoginWindowNotifications";

    /// <summary>
    /// The order here must match RawLoginEvent, because OnItemNotification casts a name's index
    /// straight to that enum: "logoutcancelled" at index 3 becomes LogoutCancelled. Reordering
    /// either list mislabels events.
    /// </summary>
    private static readonly List<string> EventNames = new List<string>(7) { "com.apple.system.loginwindow.shutdownInitiated", "com.apple.system.loginwindow.restartinitiated", "com.apple.system.loginwindow.logoutInitiated", "com.apple.system.loginwindow.logoutcancelled", "com.apple.system.loginwindow.logoutNoReturn", "com.apple.sessionagent.screenIsLocked", "com.apple.sessionagent.screenIsUnlocked" };

    /// <summary>
    /// Remembers the last initiating event so a following cancel or no-return event can be reported
    /// with its type; it is reset to NoEvent once such a pair is reported.
    /// </summary>
    private RawLoginEvent lastEvent = RawLoginEvent.NoEvent;

    private DarwinNotificationObserver.Callback itemCallback;

    private readonly object syncRoot = new object();

    private bool subscribed;

    private List<DarwinNotificationObserver> items;

    private OnNotificationDelegate callback;

    /// <summary>
    /// Starts notifications
    /// </summary>
    /// <param name="handler">Custom handler</param>
    public void Subscribe(OnNotificationDelegate handler)
    {
        lock (syncRoot)
        {
            if (subscribed)
            {
                return;
            }
            subscribed = true;
            callback = handler;
            // One delegate instance is shared by every observer registered below.
            itemCallback = OnItemNotification;
            // If registration throws partway, the error is reported, subscribed stays true, and
            // items holds only the observers created so far; Unsubscribe then unregisters those.
            try
            {
                items = new List<DarwinNotificationObserver>(EventNames.Count);
                for (int i = 0; i < EventNames.Count; i++)
                {
                    items.Add(new DarwinNotificationObserver());
                    items[i].Register(EventNames[i], itemCallback);
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError("LoginWindowNotifications.Subscribe", ex);
            }
        }
    }

    private void OnItemNotification(string name)
    {
        try
        {
            RawLoginEvent eventType = RawLoginEvent.NoEvent;
            // Names are compared exactly, so an unlisted name gives -1 and is reported through the
            // catch below without calling the handler.
            int eventIndex = EventNames.IndexOf(name);
            if (eventIndex < 0)
            {
                throw new MacOsApiException("Unknown event: " + name);
            }
            eventType = (RawLoginEvent)eventIndex;
            Status status = ToStatus(eventType);
            Type type;
            switch (status)
            {
            case Status.Initiated:
                type = ToType(eventType);
                lastEvent = eventType;
                break;
            // Example: logoutInitiated then logoutcancelled yields (LOGOUT_INITIATED, Initiated)
            // followed by (LOGOUT_INITIATED, Cancelled). A cancel with no stored event maps
            // NoEvent to Type.Unknown.
            case Status.Cancelled:
            case Status.COMPLETED:
                type = ToType(lastEvent);
                lastEvent = RawLoginEvent.NoEvent;
                break;
            default:
                type = Type.Unknown;
                lastEvent = RawLoginEvent.NoEvent;
                break;
            }
            // The handler runs on a new thread, so this method does not wait for it. The callback
            // field is read only when that thread runs, so after Unsubscribe it may be null and
            // nothing is invoked.
            new Thread(delegate()
            {
                callback?.Invoke(type, status);
            }).Start();
        }
        catch (Exception ex)
        {
            ExHelper.HandleError("LoginWindowNotifications.ItemCallback", ex);
        }
    }

    private Type ToType(RawLoginEvent rawEvent)
    {
        return rawEvent switch
        {
            RawLoginEvent.ShutdownInitiated => Type.SHUTDOWN_INITIATED, 
            RawLoginEvent.RestartInitiated => Type.RESTART_INITIATED, 
            RawLoginEvent.LogoutInitiated => Type.LOGOUT_INITIATED, 
            RawLoginEvent.ScreenLocked => Type.Lock, 
            RawLoginEvent.ScreenUnlocked => Type.Unlock, 
            _ => Type.Unknown, 
        };
    }

    private Status ToStatus(RawLoginEvent rawEvent)
    {
        // Only LogoutCancelled and LogoutNoReturn give a status other than Initiated; NoEvent
        // falls through to Unknown.
        switch (rawEvent)
        {
        case RawLoginEvent.ShutdownInitiated:
        case RawLoginEvent.RestartInitiated:
        case RawLoginEvent.LogoutInitiated:
        case RawLoginEvent.ScreenLocked:
        case RawLoginEvent.ScreenUnlocked:
            return Status.Initiated;
        case RawLoginEvent.LogoutCancelled:
            return Status.Cancelled;
        case RawLoginEvent.LogoutNoReturn:
            return Status.COMPLETED;
        default:
            return Status.Unknown;
        }
    }

    /// <summary>
    /// Stops and clears subscriptions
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
            try
            {
                if (items != null)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        items[i]?.Unregister();
                    }
                    items.Clear();
                }
            }
            catch (Exception ex)
            {
                ExHelper.HandleError("LoginWindowNotifications.Unsubscribe", ex);
            }
            // Clearing lastEvent and callback means a later Subscribe starts with no stale pairing
            // or handler.
            lastEvent = RawLoginEvent.NoEvent;
            callback = null;
        }
    }
}
