/*
 * Tracks one SdMmfItem per id and monitor pair in a dictionary keyed by a string built from both
 * numbers. AddItem ignores pairs that are already present, and RemoveItem disposes the item before
 * dropping it. Dispose releases every remaining item once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;

namespace JaldaNo
{
    [SupportedOSPlatform("windows")]
    public class SdMmfController : IDisposable
    {
        /// <summary>
        /// Keys come from MmfId; for example id 3 on monitor 1 is stored under "3-1".
        /// </summary>
        private readonly Dictionary<string, SdMmfItem> _mmfItems = new Dictionary<string, SdMmfItem>();
        private bool _disposed;

        #region - Public -

        public void AddItem(int id, int monitorIndex)
        {
            var mmfId = MmfId(id, monitorIndex);

            if (_mmfItems.ContainsKey(mmfId))
                return;

            _mmfItems.Add(mmfId, new SdMmfItem(id, monitorIndex));
        }

        public void RemoveItem(int id, int monitorIndex)
        {
            var mmfId = MmfId(id, monitorIndex);

            if (!_mmfItems.TryGetValue(mmfId, out var item))
                return;

            // Disposed before it leaves the dictionary, so the removed item is released.
            item.Dispose();
            _ = _mmfItems.Remove(mmfId);
        }

        #endregion

        #region - Services -

        private string MmfId(int id, int monitorIndex)
        {
            return $"{id}-{monitorIndex}";
        }

        #endregion

        #region - IDisposable -

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;

            // A call with disposing false only sets the flag and leaves the items as they are.
            if (!disposing)
                return;

            // dispose all items
            foreach (var item in _mmfItems.Values)
            {
                item.Dispose();
            }
            _mmfItems.Clear();
        }

        #endregion
    }
}
