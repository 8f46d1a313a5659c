using System;
using System.Threading;

namespace GalroLio.CorpServices
{
    /// <summary>
    /// Watches the stored HID and, for an owner, the backup application's HID: every few seconds
    /// both are read through CorpOsObjects.Storage, and a change is reported with its source.
    /// </summary>
    public class MacHidWatcher : IHidWatcher
    {
        private const int PeriodMs = 5000;
        private readonly string _ownerId;
        private Timer _timer;
        private string _hid;
        private string _backupHid;

        public MacHidWatcher(string ownerId)
        {
            _ownerId = ownerId;
        }

        public bool IsStarted => _timer != null;

        public void Start(OnHidWatcherEvent onWatcherEvent)
        {
            Stop();
            _hid = CorpOsObjects.Storage.GetHid();
            _backupHid = ReadBackupHid();
            _timer = new Timer(_ => Check(onWatcherEvent), null, PeriodMs, PeriodMs);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private string ReadBackupHid()
        {
            return string.IsNullOrEmpty(_ownerId) ? null : CorpOsObjects.Storage.GetBackupHidExt(_ownerId);
        }

        private void Check(OnHidWatcherEvent onWatcherEvent)
        {
            try
            {
                var hid = CorpOsObjects.Storage.GetHid();
                if (hid != _hid)
                {
                    _hid = hid;
                    onWatcherEvent(false);
                }
                var backupHid = ReadBackupHid();
                if (backupHid != _backupHid)
                {
                    _backupHid = backupHid;
                    onWatcherEvent(true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("HidWatcher.Check", ex);
            }
        }
    }
}
