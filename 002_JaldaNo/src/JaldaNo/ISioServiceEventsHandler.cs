/*
 * Declares the unattended-access callbacks. An incoming request returns logged-on user names, an
 * index and an auto-logon flag. Credentials return an RaUaErrorCode, and confirmation carries a
 * client id.
 */
using System.Collections.Generic;
using GalroLio.Common;
using GalroLio.DirectConnection;

namespace JaldaNo
{
    public interface ISioServiceEventsHandler
    {
        /// <summary>
        /// The three results come back through out parameters rather than a return value.
        /// </summary>
        void OnUnattendedAccessRequest(ServiceIncomingConnection incomingConnection, out List<string> loggedOnUserNames,
            out int loggedOnUserWithRaInConnectionIndex, out bool osAutoLogonMode);

        RaUaErrorCode OnUnattendedAccessCredentials(bool commandLineMode, bool joinSessionMode,
            string userFullName, string password);

        bool CaseForceJoinSessionMode();

        void OnUnattendedAccessConfirmed(string clientId, bool joinSessionMode);
    }
}
