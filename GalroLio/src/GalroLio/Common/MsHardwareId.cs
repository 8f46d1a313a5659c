using GalroLio.CorpServices;

namespace GalroLio.Common
{
    /// <summary>
    /// Follows changes of the stored HID for the managed system: the watcher of CorpOsObjects for
    /// the stored provider id; a HID that changed is taken into HardwareId and reported.
    /// </summary>
    public class MsHardwareId
    {
        public delegate void OnHidChanged();

        private IHidWatcher _watcher;

        public bool IsWatcherStarted => _watcher != null && _watcher.IsStarted;

        public void StartWatcher(OnHidChanged onHidChanged)
        {
            _watcher = CorpOsObjects.NewHidWatcher(CorpOsObjects.Storage.GetProviderId());
            _watcher.Start(sourceIsBackupExt =>
            {
                var hid = sourceIsBackupExt ? HardwareId.ReadBackupExtValue() : HardwareId.ReadValue();
                if (!string.IsNullOrEmpty(hid) && hid != HardwareId.GetValue())
                {
                    HardwareId.SetValue(hid);
                    onHidChanged();
                }
            });
        }

        public void StopWatcher()
        {
            _watcher?.Stop();
            _watcher = null;
        }
    }
}
