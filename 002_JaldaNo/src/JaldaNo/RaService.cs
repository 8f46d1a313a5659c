/*
 * Exposes service-side operations as plain methods that the network front end calls: starting the
 * app in a user session, starting an update, writing and deleting registry data, and forwarding to
 * the UnattendedAccess, RaServer, SdMmfControllerService and RaServiceMsHelper objects. The
 * registry, update and connection-info methods catch exceptions, log them with the method name,
 * and return false or null instead of throwing. The StartAsUser, disconnect-mode and Ms methods do
 * not catch, so their exceptions reach the caller. Shutdown requests are not handled here; they
 * are re-raised as an event for whoever subscribed.
 */
using System;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using GalroLio.Common;
using GalroLio.Common.Sd;
using GalroLio.CommonHelpers;
using GalroLio.CommonHelpers.WinApi;
using GalroLio.DirectConnection;
using JaldaNo.Server;
using Microsoft.Win32;

// ReSharper disable EmptyGeneralCatchClause

namespace JaldaNo
{
    public class RaService
    {
        private const string ClsName = "RaService";

        /// <summary>
        /// One helper per RaService instance, so MsUpdateAccount, MsCancelOperation and
        /// MsIsAuthorized all read and change the same helper state.
        /// </summary>
        private readonly RaServiceMsHelper _managedSystemHelper = new RaServiceMsHelper();

        #region - Callbacks -

        /// <summary>
        /// Raised only from OnWindowsShutdownRequest; RaServiceAsNetServer subscribes and relays
        /// it.
        /// </summary>
        public event EventHandler WindowsShutdownRequested;

        /// <summary>
        /// Returns AppStarter.Start's int result unchanged; the network handler writes it straight
        /// into its reply.
        /// </summary>
        public int StartAsUser(int sessionId) =>
            AppStarter.Start(string.Empty, false, sessionId);

        public void UpdateAndStartAsUser(string sourceUrl, int sessionId, string setupFileName)
        {
            try
            {
                var installAppParametersExt = new InstallAppParametersExt
                {
                    LinkToSetup = sourceUrl,
                    SetupFileName = setupFileName,
                    CLIParameters = "/a",
                    SessionId = sessionId
                };

                var upd = new AppInstaller();
                // The returned task is discarded, so this method returns once the update has
                // started, and the catch below sees only exceptions thrown synchronously by the
                // call.
                _ = upd.UpdateAsync(UnattendedAccess.Instance.SendServerDisconnectCommand, installAppParametersExt);
            }
            catch (Exception e)
            {
                Logger.Error("RaService.UpdateAndStartAsUser", e);
            }
        }


        [SupportedOSPlatform("windows")]
        public bool SaveRegistryString(AltHRegistryKey.Key altParentKey, string subKey, string valueName, string value) =>
            SaveRegistryValue(altParentKey, subKey, valueName, value, RegistryValueKind.String);

        [SupportedOSPlatform("windows")]
        public bool SaveRegistryValue(AltHRegistryKey.Key altParentKey, string subKey, string valueName, object value, RegistryValueKind valueKind)
        {
            var result = false;
            try
            {
                // CreateSubKey opens the sub key or creates it, so a save also builds any missing
                // key path; the using block closes the key.
                using (var rkey = AltHRegistryKey.Transform(altParentKey).CreateSubKey(subKey))
                {
                    if (rkey == null)
                        return false;
                    rkey.SetValue(valueName, value, valueKind);
                    result = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{ClsName}.SaveRegistryValue({valueName}, {value})", e);
            }

            // True only when SetValue completed; any exception is logged with the value name and
            // value, and false is returned.
            return result;
        }

        [SupportedOSPlatform("windows")]
        public bool DeleteRegistryKey(AltHRegistryKey.Key altParentKey, string subKey)
        {
            var result = false;
            try
            {
                // Passing false means a sub key that does not exist is not an error, so deleting a
                // missing key still returns true.
                AltHRegistryKey.Transform(altParentKey).DeleteSubKeyTree(subKey, false);
                result = true;
            }
            catch (Exception e)
            {
                Logger.Error("RaService.DeleteRegistryKey(" + subKey + ")", e);
            }

            return result;
        }

        [SupportedOSPlatform("windows")]
        public bool DeleteRegistryValue(AltHRegistryKey.Key altParentKey, string subKey, string valueName)
        {
            var result = false;
            try
            {
                // CreateSubKey is used here too, so deleting a value under a missing sub key
                // creates that empty key first.
                using (var rkey = AltHRegistryKey.Transform(altParentKey).CreateSubKey(subKey))
                {
                    if (rkey == null)
                        return false;
                    // With false, a value that does not exist is ignored and the method still
                    // returns true.
                    rkey.DeleteValue(valueName, false);
                    result = true;
                }
            }
            catch (Exception e)
            {
                Logger.Error("RaService.DeleteRegistryValue(" + valueName + ")", e);
            }

            return result;
        }

        public void OnWindowsShutdownRequest()
        {
            WindowsShutdownRequested?.Invoke(this, EventArgs.Empty);
        }

        public string GetCommandLineConnectionInfo()
        {
            try
            {
                return UnattendedAccess.Instance.GetConnectionInfo();
            }
            catch (Exception e)
            {
                Logger.Error("RaService.GetCommandLineConnectionInfo", e);
            }
            // Reached only when the lookup threw; callers get null instead of an exception.
            return null;
        }

        public void TerminateIncomingConnection()
        {
            try
            {
                UnattendedAccess.Instance.TerminateIncomingConnection();
            }
            catch (Exception e)
            {
                Logger.Error("RaService.TerminateIncomingConnection", e);
            }
        }

        /// <summary>
        /// Returns the enum member's name as text; exceptions are not caught here.
        /// </summary>
        public string GetDefaultUnattendedDisconnectMode() => UnattendedAccess.Instance.GetDefaultDisconnectMode().ToString();

        public bool MsUpdateAccount(string userName, string password, out string error) => _managedSystemHelper.UpdateAccount(userName, password, out error);
        public void MsCancelOperation() => _managedSystemHelper.CancelOperation();

        public bool MsIsAuthorized() => _managedSystemHelper.IsAuthorized;

        public void AddSdMmf(int id, int monitorIndex)
        {
            // SdMmfControllerService is Windows-only, so on other systems the call is silently
            // skipped.
            if (OperatingSystem.IsWindows())
            {
                SdMmfControllerService.Instance.Controller.AddItem(id, monitorIndex);
            }
        }

        public void RemoveSdMmf(int id, int monitorIndex)
        {
            if (OperatingSystem.IsWindows())
            {
                SdMmfControllerService.Instance.Controller.RemoveItem(id, monitorIndex);
            }
        }

        public int GetRaServerPort()
        {
            return RaServer.Instance.OpenedPort;
        }

        public void Stop()
        {
            // Runs on the thread pool, so the caller returns before the Windows service stop
            // completes.
            _ = Task.Run(() => CommonRaOsObjects.RaApp.StopWindowsService());
        }

        #endregion
    }
}
