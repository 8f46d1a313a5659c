using System;
using System.Collections.Generic;
using GalroLio.Common;

namespace GalroLio.Client
{
    /// <summary>
    /// A value the engine asks the viewer's user for; the viewer sets Value and Confirmed and hands it back.
    /// </summary>
    [Serializable]
    public class EnterStringValue
    {
        public string Value;
        public bool Confirmed;
    }

    [Serializable]
    public class EnterRsaPublicKey : EnterStringValue
    {
        /// <summary>The service's key rather than the session server's.</summary>
        public bool ServiceContext;
    }

    /// <summary>
    /// Whether to join the logged-on user's session (offered when Enabled).
    /// </summary>
    [Serializable]
    public class ConfirmJoinSessionMode
    {
        public bool Enabled;
        public bool Confirmed;
    }

    /// <summary>
    /// The remote machine's user to connect as (unattended access): its users, the index of the one whose
    /// session already runs the app (-1: none), the chosen user and password.
    /// </summary>
    [Serializable]
    public class EnterUserCredentials
    {
        public List<string> Users = new List<string>();
        public int UserWithRaInConnectionIndex = -1;
        public string UserName;
        public string Password;
        public bool IsRetry;
        public bool Confirmed;
        public ConfirmJoinSessionMode ConfirmJoinSessionMode = new ConfirmJoinSessionMode();
    }
}

namespace GalroLio.Client
{
    [Serializable]
    public class EnterPassword : EnterStringValue
    {
        public PasswordType Type;
    }
}
