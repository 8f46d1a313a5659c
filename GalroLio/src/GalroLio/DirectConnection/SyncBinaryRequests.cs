using System;
using System.Collections.Concurrent;
using System.Threading;
using GalroLio.CommonHelpers;

namespace GalroLio.DirectConnection
{
    /// <summary>
    /// One request that waits for its reply. The request's data starts with its id (a byte-length
    /// string); the other side answers with a command named by that id.
    /// </summary>
    public class SyncBinaryRequest
    {
        public delegate bool SendRequestDelegate(string command, byte[] data, object reqNetCommand);

        private const string IdPrefix = "SR#";
        private static long _counter;
        private static readonly string ProcessPart = Environment.ProcessId.ToString("x");

        internal readonly ManualResetEventSlim Done = new ManualResetEventSlim(false);
        internal byte[] Response;
        internal bool Cancelled;

        public static string GetNewId() => $"{IdPrefix}{ProcessPart}.{Interlocked.Increment(ref _counter)}";

        /// <summary>
        /// Whether a command name is a reply id.
        /// </summary>
        public static bool ParseId(string command) => command != null && command.StartsWith(IdPrefix, StringComparison.Ordinal);
    }

    public class SyncBinaryRequestException : Exception
    {
        public SyncBinaryRequestException(string message) : base(message)
        {
        }
    }

    public class SyncBinaryRequests
    {
        public const int DefaultTimeoutMs = 60000;

        private readonly string _ownerName;
        private readonly SyncBinaryRequest.SendRequestDelegate _send;
        private readonly ConcurrentDictionary<string, SyncBinaryRequest> _pending = new ConcurrentDictionary<string, SyncBinaryRequest>();

        public SyncBinaryRequests(string ownerName, SyncBinaryRequest.SendRequestDelegate send)
        {
            _ownerName = ownerName;
            _send = send;
        }

        /// <summary>
        /// Sends the command, whose data already starts with id, and returns the reply's data. A send
        /// that fails, no reply within the time, or Cancel throws SyncBinaryRequestException.
        /// </summary>
        public byte[] ExecuteRequest(string command, string id, byte[] data, int timeoutMs = DefaultTimeoutMs)
        {
            var request = new SyncBinaryRequest();
            _pending[id] = request;
            try
            {
                if (!_send(command, data, null))
                    throw new SyncBinaryRequestException($"{_ownerName}: {command} was not sent");
                if (!request.Done.Wait(timeoutMs))
                    throw new SyncBinaryRequestException($"{_ownerName}: no reply to {command} in {timeoutMs} ms");
                if (request.Cancelled)
                    throw new SyncBinaryRequestException($"{_ownerName}: {command} cancelled");
                return request.Response;
            }
            finally
            {
                _pending.TryRemove(id, out _);
            }
        }

        /// <summary>
        /// A request whose only data is its id.
        /// </summary>
        public byte[] ExecuteRequest(string command, int timeoutMs)
        {
            var id = SyncBinaryRequest.GetNewId();
            var builder = new ByteArrayBuilder();
            builder.AppendString(id, typeof(byte));
            return ExecuteRequest(command, id, builder.Data(), timeoutMs);
        }

        public void OnResponse(string id, byte[] data)
        {
            if (_pending.TryGetValue(id, out var request))
            {
                request.Response = data;
                request.Done.Set();
            }
        }

        /// <summary>
        /// Ends every waiting request.
        /// </summary>
        public void Cancel()
        {
            foreach (var request in _pending.Values)
            {
                request.Cancelled = true;
                request.Done.Set();
            }
        }
    }
}
