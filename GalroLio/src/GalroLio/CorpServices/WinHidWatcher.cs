namespace GalroLio.CorpServices
{
    /// <summary>
    /// On Windows the HID is watched in the registry alone, through the storage as on macOS.
    /// </summary>
    public class WinHidWatcher : MacHidWatcher
    {
        public WinHidWatcher() : base(null)
        {
        }
    }
}
