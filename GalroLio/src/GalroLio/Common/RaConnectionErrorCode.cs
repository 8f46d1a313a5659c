namespace GalroLio.Common
{
    public enum RaConnectionErrorCode
    {
        NoError,
        Unknown,
        ConnectionRefused,
        ServiceNotAvailable,
        ReverseIncomingConnectionsNotAllowed,
        ManagedInvokeTokenNotFound,
        ManagedInvokeTokenExpired
    }
}
