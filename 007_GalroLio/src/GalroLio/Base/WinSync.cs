using System.Threading;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Runtime.Versioning;

namespace GalroLio.Base;

[SupportedOSPlatform("windows")]
public class WinSync : ISync
{
    //
    //  Define a Global mutex arround a sync object name
    //
    public Mutex CreateGlobalMutex(bool initiallyOwned, string name, out bool createdNew)
    {
        var security = new MutexSecurity();
        // The world SID grants every user full control, so processes in other sessions and
        // accounts can open the lock.
        var rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
        security.AddAccessRule(rule);
        // The rule is applied after the mutex is created or opened.
        Mutex mutex = new Mutex(initiallyOwned, name, out createdNew);
        mutex.SetAccessControl(security);
        return mutex;
    }

    //
    //  Define a Global name for a session sync object
    //
    public static string GlobalObjectName(string name)
    { return "Global\\" + name.Replace('\\', '_').ToLower(); }
}
