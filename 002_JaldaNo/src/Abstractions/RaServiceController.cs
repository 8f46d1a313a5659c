/*
 * Carries out the operations that RaNetServerService's handlers request: starting a process,
 * running an update, writing the registry, authorizing, registering shared-memory id pairs and
 * reporting connection data. Most methods catch their exceptions, log them, and return false or
 * null. RaiseChanged fires stopRequest, which RaNetServerService has subscribed to.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Abstractions;


/// <summary>
/// Implements client side API for RaService.
/// </summary>
public class RaServiceController
{
    private const string ServiceName = "RaService";
    /// <summary>
    /// Authorization requests go through this single authenticator: TryAuthorize,
    /// CancelAuthorization and IsAuthorized all use it.
    /// </summary>
    private readonly BlockingAuthenticator authenticator = new BlockingAuthenticator();

    #region Changed handlers
    private EventHandler stopRequest;

    public void AddChanged(EventHandler value)
    {
        // Compare-and-swap loop that retries until the combined delegate is stored without a
        // concurrent change in between.
        EventHandler original, current = stopRequest;
        do
        {
            original = current;
            EventHandler desiredValue = (EventHandler)Delegate.Combine(original, value);
            current = Interlocked.CompareExchange(ref stopRequest, desiredValue, original);
        } while (current != original);
    }

    public void RemoveChanged(EventHandler value)
    {
        EventHandler original, current = stopRequest;
        do
        {
            original = current;
            EventHandler desiredValue = (EventHandler)Delegate.Remove(original, value);
            current = Interlocked.CompareExchange(ref stopRequest, desiredValue, original);
        } while (current != original);
    }
    #endregion

    /// <summary>
    /// Constructor.
    /// </summary>
    public RaServiceController()
    { }




    /// <summary>
    /// Starts the application process.
    /// </summary>
    public int QueryStatus(int id)
    {
        // Starts a process through AppStarter with an empty string, false and the given id, and
        // returns the integer it produces.
        return AppStarter.StartProcess(string.Empty, false, id);
    }                       // QueryStatus


    /// <summary>
    /// Updates and starts service as user. Service must be in process of stopping at this moment.
    /// </summary>
    public void UpdateAndStartAsUser(string link, int port, string service)
    {
        try
        {
            global::E.SetupRequest request = new global::E.SetupRequest();
            request.LinkToSetup = link;
            request.CLIParameters = "/a";
            request.aEc = service;
            request.aEC = port;

            // CloseClient is passed as the update progress callback. Failures are logged and not
            // rethrown.
            new global::e.UninstallRunner().A(new global::e.UninstallRunner.UpdateProgressCallback(global::Connection.UnattendedAccessManager.Instance().CloseClient), request);
        }
        catch (Exception obj)
        {
            Log.Trace("RaService.UpdateAndStartAsUser", obj);
        }
    }


    /// <summary>
    /// Case-sensitive!
    /// </summary>		
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public bool SaveRegistryString(GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key root, string subKey, string name, string value)
    {
        return this.SaveRegistryValue2(root, subKey, name, value, Microsoft.Win32.RegistryValueKind.String);
    }


    /// <summary>
    /// Case-sensitive!
    /// </summary>
    /// <returns>True on success</returns>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public bool SaveRegistryValue2(GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key root, string subKey, string name, object value, Microsoft.Win32.RegistryValueKind kind)
    {
        bool result = false;

        try
        {
            // CreateSubKey opens the key, or creates it if it is missing. The result is true only
            // when SetValue does not throw.
            using (Microsoft.Win32.RegistryKey key = GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Transform(root).CreateSubKey(subKey))
            {
                if (key != null)
                {
                    key.SetValue(name, value, kind);
                    result = true;
                }
            }
        }
        catch (Exception obj)
        {
            Log.Trace($"{ServiceName}.SaveRegistryValue({name}, {value})", obj);
        }

        return result;
    }


    /// <summary>
    /// Case-sensitive!
    /// </summary>
    /// <returns>True on success</returns>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public bool DeleteRegistryKey(GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key root, string subKey)
    {
        bool result = false;

        try
        {
            // Because throwOnMissingSubKey is false, a missing key also counts as success.
            GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Transform(root).DeleteSubKeyTree(subKey, false);
            result = true;
        }
        catch (Exception obj)
        {
            Log.Trace("RaService.DeleteRegistryKey(" + subKey + ")", obj);
        }

        return result;
    }


    /// <summary>
    /// Case-sensitive!
    /// </summary>
    /// <returns>True on success</returns>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public bool DeleteRegistryValue(GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key root, string subKey, string name)
    {
        bool result = false;

        try
        {
            // CreateSubKey creates the key if it does not exist. DeleteValue with false does not
            // throw for a missing value, so that case also returns true.
            using (Microsoft.Win32.RegistryKey key = GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Transform(root).CreateSubKey(subKey))
            {
                if (key != null)
                {
                    key.DeleteValue(name, false);
                    result = true;
                }
            }
        }
        catch (Exception obj)
        {
            Log.Trace("RaService.DeleteRegistryValue(" + name + ")", obj);
        }

        return result;
    }


    public void RaiseChanged()
    {
        EventHandler handler = stopRequest;
        // The sender is this controller. RaNetServerService passes it on unchanged.
        if (handler != null) handler(this, EventArgs.Empty);
    }


    /// <summary>
    /// To store cmd line connection info.
    /// </summary>
    public string GetCommandLineConnectionInfo()
    {
        try
        {
            return global::Connection.UnattendedAccessManager.Instance().GetActiveUserName();
        }
        catch (Exception obj)
        {
            Log.Trace("RaService.GetCommandLineConnectionInfo", obj);
            // Returns null on failure, so the reply then carries a null user name.
            return null;
        }
    }


    public void TerminateIncomingConnection()
    {
        try
        {
            global::Connection.UnattendedAccessManager.Instance().DisconnectAll();
        }
        catch (Exception obj)
        {
            Log.Trace("RaService.TerminateIncomingConnection", obj);
        }
    }


    public string GetConnectionInfo()
    {
        // There is no try here, so an exception reaches OnNetCommand2, which logs it and sends no
        // reply.
        return global::Connection.UnattendedAccessManager.Instance().GetDisconnectMode().ToString();
    }


    public bool TryAuthorize(string login, string password, out string userName)
    {
        return authenticator.Authenticate(login, password, out userName);
    }


    public void CancelAuthorization()
    {
        authenticator.SignalCompletion();
    }


    public bool IsAuthorized()
    {
        return authenticator.IsConnected();
    }


    public void AddSharedMemoryFile(int firstId, int secondId)
    {
        // On systems other than Windows this method does nothing and the registry is never
        // touched.
        if (OperatingSystem.IsWindows()) IS.A().azD.Register(firstId, secondId);
    }


    public void RemoveSharedMemoryFile(int firstId, int secondId)
    {
        if (OperatingSystem.IsWindows()) IS.A().azD.Unregister(firstId, secondId);
    }


    public int GetRaServerPort()
    {
        return global::Connection.iA.g().C();
    }


    public void RunInBackground()
    {
        // do this in separate thread so that command to der service can be confirmed by netcmd.
        Task.Run(() => global::f.AppProcessManager.A().b());

    }



}
