namespace Abstractions
{
    /// <summary>
    /// Sets or applies a level with an enabled flag.
    /// </summary>
    public interface ILevelControl
    {
        void SetLevel(bool enabled, int level);

        void ApplyLevel(bool enabled, int level);

        void Clear();

        void Shutdown();
    }
}
