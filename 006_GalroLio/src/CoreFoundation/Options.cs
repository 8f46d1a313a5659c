using System;

namespace CoreFoundation
{
    /// <summary>
    /// The flags combine, so Shift with Command is 9.
    /// </summary>
    [Flags]
    public enum Options : uint
    {
        None = 0,
        Shift = 1 << 0,
        Control = 1 << 1,
        Alternate = 1 << 2,
        Command = 1 << 3,
        Function = 1 << 4,
    }
}
