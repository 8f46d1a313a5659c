namespace GalroLio.Common
{
    /// <summary>
    /// The outcome of an unattended-access step, sent to the client as an int.
    /// </summary>
    public enum RaUaErrorCode
    {
        Success = 0,
        None = Success,
        Unhandled,
        InternalError,
        EventHandlerNotExist,
        ConnectionNotExistOnService,
        UnattendedAccessDisabled,
        EncryptionRequired,
        NoValidEncryptionKey,
        LoginCredentialsRequiredButNotSupportedByClient,
        Unsupported2FaRequiredButNotSupportedByClient,
        ManagedInvokeTokenNotFound,
        ManagedInvokeTokenExpired,
        ManagedModeUnsupportedByClient,
        TooManyInvalidLoginAttempts,
        PasswordNonExistent,
        Invalid2FaCode,
        AutoLogonError,
        JoinToSessionFailed,
        ProhibitedForActiveConnections,
        DisconnectedByAnotherConnection,
        SessionNotFound,
        AppRestartFailed,
        AppStartFailed,
        CloseRunningInstances,
        RegisterServer,
        RegisterServerInner,
        WaitForRegistrationTimeout,
        NotInCmdLineMode,
        RemoteCmdDisabled,
        RemoteCmdUnsupported,
        PowerShellVersionError,
        SysCmdConstructionError
    }

    public static class RaUaErrors
    {
        /// <summary>
        /// The description sent with a refusal: the code's name split into words.
        /// </summary>
        public static string GetDsc(RaUaErrorCode code) =>
            System.Text.RegularExpressions.Regex.Replace(code.ToString(), "(?<=[a-z0-9])(?=[A-Z])", " ");
    }
}
