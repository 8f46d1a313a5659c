/*
 * Activation failure reasons as bit flags, so one result can carry several reasons at once.
 */
using System;
using System.Reflection;

namespace GalroLio.CorpServices.Activation
{
    /// <summary>
    /// Values combine with OR, for example EmailDoesNotMatch | ProductDoesNotMatch = 2 | 32 = 34;
    /// test for NoError by equality, because every value contains the zero flag.
    /// </summary>
    [Flags]
    [Obfuscation]
    public enum ActivationErrorCodes
    {
        NoError = 0,
        UnexpectedError = 1,
        EmailDoesNotMatch = 2,
        ResetLimitAchieved = 4,
        ErrorInCodeDecryption = 8,
        LicenseKeyDoesNotExist = 16,
        ProductDoesNotMatch = 32,
        LicenseIsRefunded = 64,
        MaintenanceExpired = 128,
        NothingToReset = 256,
        ExpireDateIsSet = 1024,
    }
}
