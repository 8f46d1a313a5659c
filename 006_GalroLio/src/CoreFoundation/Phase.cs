namespace CoreFoundation
{
    /// <summary>
    /// Unknown uses the all-ones 32-bit value and so sits outside the 0 to 2 range.
    /// </summary>
    public enum Phase : uint
    {
        Unknown = 0xFFFFFFFF,

        Idle = 0,

        Started = 1,

        Ended = 2
    }
}
