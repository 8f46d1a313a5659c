using System.Reflection;

namespace JaldaNo
{
    /// <summary>
    /// Error codes for access requests; None means no error.
    /// </summary>
    [Obfuscation]
    public enum MbsAccessErrorCodes
    {
        None,
        InternalError,
        FeatureIsUnavailable,
        InConnectionsDisabled
    }
}
