namespace Abstractions
{
    /// <summary>
    /// A single unit of work run by calling Execute.
    /// </summary>
    public interface IRunnable
    {
        void Execute();
    }
}
