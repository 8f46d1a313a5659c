/*
 * Pins a managed byte array so native code can read and write it through Ptr. One constructor
 * allocates a zero-filled buffer of a given size; the other pins a buffer supplied by the caller.
 * The pin is released by Dispose or the finalizer, after which Ptr must no longer be passed to
 * native code.
 */
using System;
using System.Runtime.InteropServices;

namespace GalroLio.MacOsApi
{
    public class PinnedPointer : IDisposable
    {
        public readonly byte[] Buffer;
        public readonly IntPtr Ptr;
        GCHandle _gcHandle;

        public PinnedPointer(int size)
        {
            Buffer = new byte[size];
            _gcHandle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
            Ptr = _gcHandle.AddrOfPinnedObject();
        }

        public PinnedPointer(byte[] buffer)
        {
            Buffer = buffer;
            _gcHandle = GCHandle.Alloc(Buffer, GCHandleType.Pinned);
            Ptr = _gcHandle.AddrOfPinnedObject();
        }

        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeated Dispose calls, or a finalizer run after Dispose, free
        /// the handle at most once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            _disposed = true;

            if (_gcHandle.IsAllocated)
                _gcHandle.Free();
        }

        ~PinnedPointer()
        {
            Dispose(false);
        }
    }
}
