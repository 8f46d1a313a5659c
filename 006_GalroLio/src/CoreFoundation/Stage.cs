namespace CoreFoundation
{
    /// <summary>
    /// The values are explicit and must keep their native numbers.
    /// </summary>
    public enum Stage : uint
    {
        Zero = 0,

        One = 1,

        Two = 2,

        Three = 3,

        Four = 4,

        Five = 5,
    }
}
