namespace GalroLio.CommonHelpers
{
    /// <summary>
    /// A named event that other processes of the product see (CommonOsObjects.Sync).
    /// </summary>
    public interface ISyncEvent
    {
        void Create(string name);
        void Set();
        void Reset();
        void Close();
    }
}
