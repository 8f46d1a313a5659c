using System.Reflection;

namespace GalroLio.MacOsApi.CoreGraphics
{
    /// <summary>
    /// Values mirror CoreGraphics error codes; do not renumber.
    /// </summary>
    [Obfuscation]
    public enum CGError
    {
        Success = 0,   
        Failure = 1000,
        IllegalArgument = 1001,
        InvalidConnection = 1002,
        InvalidContext = 1003,
        CannotComplete = 1004,
        NotImplemented = 1006,
        RangeCheck = 1007,
        TypeCheck = 1008,
        InvalidOperation = 1010,
        NoneAvailable = 1011,
    }
}
