namespace Abstractions
{
    /// <summary>
    /// A handler sets cancel to request cancellation.
    /// </summary>
    public delegate void CancelRequestHandler(out bool cancel);
}
