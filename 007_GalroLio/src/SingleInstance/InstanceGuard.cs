using System;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace SingleInstance;

public class InstanceGuard
{
    private static readonly IMutexFactory _instance;
    
    public static IMutexFactory Instance => _instance;
    
    static InstanceGuard()
    {
        // Chosen once at type initialization.
        if (OperatingSystem.IsWindows())
            _instance = new WindowsMutexFactory();
        else
            _instance = new CrossPlatformMutexFactory();
    }
    
    public static string CreateGlobalName(string name)
    {
        // Slashes would split the name after the prefix, so they become underscores and case is
        // folded. For example, "My/App" becomes "Global\my_app".
        return "Global\\" + name.Replace('\\', '_').Replace('/', '_').ToLower();
    }
}

public class CrossPlatformMutexFactory : IMutexFactory
{
    public Mutex CreateMutex(bool initiallyOwned, string name, out bool createdNew)
    {
        return new Mutex(initiallyOwned, name, out createdNew);
    }
}

[SupportedOSPlatform("windows")]
public class WindowsMutexFactory : IMutexFactory
{
    public Mutex CreateMutex(bool initiallyOwned, string name, out bool createdNew)
    {
        var s = new MutexSecurity();
        var r = new MutexAccessRule(
            new SecurityIdentifier(WellKnownSidType.WorldSid, null),
            MutexRights.FullControl,
            AccessControlType.Allow);
        s.AddAccessRule(r);

        var obj = new Mutex(initiallyOwned, name, out createdNew);
        // Grants the world SID full control after the mutex exists, so processes of other users
        // and sessions can open this same lock.
        obj.SetAccessControl(s);
        return obj;
    }

    public static string CreateWindowsGlobalName(string name)
    {
        return "Global\\" + name.Replace('\\', '_').ToLower();
    }
}

public interface IMutexFactory
{
    Mutex CreateMutex(bool initiallyOwned, string name, out bool createdNew);
}
