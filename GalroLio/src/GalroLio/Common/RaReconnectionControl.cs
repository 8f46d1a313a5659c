using System;
using System.Threading;
using GalroLio.Log;

namespace GalroLio.Common
{
    /// <summary>
    /// Reconnects a relay connection after an accidental disconnect: the first attempt after 5 s, each
    /// further one after twice the wait, up to 2 min. Without unlimited, it gives up after 10 attempts.
    /// A power resume tries again at once.
    /// </summary>
    public class RaReconnectionControl : IDisposable
    {
        private const int FirstDelayMs = 5000;
        private const int MaxDelayMs = 120000;
        private const int LimitedAttempts = 10;

        private readonly bool _unlimited;
        private readonly Action _reconnect;
        private readonly string _clsName;
        private readonly object _lock = new object();
        private Timer _timer;
        private int _attempts;
        private bool _stopped;

        public RaReconnectionControl(bool unlimited, Action reconnect, string clsName)
        {
            _unlimited = unlimited;
            _reconnect = reconnect;
            _clsName = clsName;
        }

        public void OnConnect()
        {
            lock (_lock)
            {
                _stopped = false;
                _attempts = 0;
                CancelTimer();
            }
        }

        public void OnDisconnect()
        {
            lock (_lock)
            {
                if (_stopped || _timer != null) return;
                if (!_unlimited && _attempts >= LimitedAttempts)
                {
                    Logger.Notice($"{_clsName}: reconnection attempts exhausted");
                    return;
                }
                var delay = (int)Math.Min(MaxDelayMs, FirstDelayMs * Math.Pow(2, Math.Min(_attempts, 10)));
                _attempts++;
                _timer = new Timer(_ => Attempt(), null, delay, Timeout.Infinite);
            }
        }

        public void OnPowerResume()
        {
            lock (_lock)
            {
                if (_stopped || _timer == null) return;
                _attempts = 0;
                _timer.Change(0, Timeout.Infinite);
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                _stopped = true;
                CancelTimer();
            }
        }

        public void Dispose() => Stop();

        private void Attempt()
        {
            lock (_lock)
            {
                CancelTimer();
                if (_stopped) return;
            }
            try
            {
                _reconnect();
            }
            catch (Exception e)
            {
                Logger.Error($"{_clsName}.Reconnect", e);
            }
        }

        private void CancelTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
