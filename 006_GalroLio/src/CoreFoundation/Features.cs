using System;

namespace CoreFoundation
{
    /// <summary>
    /// Bit 0 is not used; Alpha is 2 and Beta is 4.
    /// </summary>
    [Flags]
    public enum Features : ulong
    {
        Alpha = 1uL << 1,
        Beta = 1uL << 2,
    }
}
