using System.Threading;

namespace GalroLio.CorpServices
{
    /// <summary>
    /// A flag that one caller at a time can raise.
    /// </summary>
    public class BusyFlag
    {
        private int _busy;

        public BusyFlag(bool busy)
        {
            _busy = busy ? 1 : 0;
        }

        /// <summary>
        /// Raises the flag; false when it was already raised.
        /// </summary>
        public bool AcquireIfNotBusy()
        {
            return Interlocked.CompareExchange(ref _busy, 1, 0) == 0;
        }

        public void Release()
        {
            Volatile.Write(ref _busy, 0);
        }
    }
}
