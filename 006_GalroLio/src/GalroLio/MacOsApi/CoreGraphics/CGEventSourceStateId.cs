/*
 * Selects which event source state to use. Private is -1, which is why the underlying type is int.
 */
namespace GalroLio.MacOsApi.CoreGraphics
{
    public enum CGEventSourceStateId : int
    {
        Private = -1, 
        CombinedSessionState = 0, 
        HIDSystemState = 1
    }
}
