namespace Abstractions
{
    /// <summary>
    /// Callback carrying a success flag and a message.
    /// </summary>
    public delegate void StatusHandler(bool success, string message);
}
