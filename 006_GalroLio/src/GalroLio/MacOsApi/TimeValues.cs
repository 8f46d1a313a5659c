namespace GalroLio.MacOsApi;

public class TimeValues
{
    /// <summary>
    /// A time value split into whole seconds plus a nanosecond part, both unsigned 64-bit.
    /// </summary>
    public struct Timestamp
    {
        public ulong Seconds;

        public ulong Nanoseconds;
    }
}
