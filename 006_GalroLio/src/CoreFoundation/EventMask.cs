namespace CoreFoundation
{
    /// <summary>
    /// Values are native bit patterns; Mask256 and Mask256Alt share one value, so converting it
    /// back to a name may give either one.
    /// </summary>
    public enum EventMask : uint
    {
        None = 0x00000000,
        Mask1280 = 0x00000500,

        Mask513 = 0x00000201,
        Mask2817 = 0x00000B01,

        Mask1536 = 0x00000600,
        Mask256 = 0x00000100,

        Mask134217984 = 0x08000100,
        Mask3071 = 0x00000BFF,

        Mask256Alt = 0x00000100,
        Mask268435712 = 0x10000100,

        Mask335544576 = 0x14000100,
        Mask201326848 = 0x0C000100,

        Mask402653440 = 0x18000100,
        Mask469762304 = 0x1C000100,
    }
}
