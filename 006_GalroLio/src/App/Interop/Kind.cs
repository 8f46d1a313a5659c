namespace App.Interop
{
    /// <summary>
    /// The explicit uint values are what native code sees, so they must stay as they are.
    /// </summary>
    public enum Kind : uint
    {
        Default = 0U,

        Alternate = 1U,

        Extended = 2U
    }
}
