/*
 * Declares queries used for unattended access: active logged-on users, disconnect mode resolution,
 * switch-user handling, session evaluation with secure-desktop and error outputs, and application
 * process lookup by session.
 */
using System.Collections.Generic;
using System.Diagnostics;
using GalroLio.Common;
using GalroLio.DirectConnection;

namespace JaldaNo
{
    public interface IUnattendedAccess
    {
        List<LoggedOnUser> GetActiveUsers(bool useFullName);

        LoggedOnUser GetActiveUser(bool useFullName);

        UnattendedAccessDisconnect.Mode ResolveDisconnectMode();

        bool ProcessSwitchUserCase(out bool executed);

        int EvaluateSession(string userName, out bool onSecureDesktop, out string error);

        Process FindValidAppProcess(int sessionId);

        bool AppStartRequired(bool onSecureDesktop);
    }
}
