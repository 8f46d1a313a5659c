using System;
using System.Collections.Immutable;
using JaldaNo;
using Newtonsoft.Json.Linq;
using Quobject.SocketIoClientDotNet.Client;

namespace GalroLio.Common
{
    /// <summary>
    /// One socket.io connection to a node: the socket is made on Connect, with reconnection left to the
    /// owner, and its connect, connect-error and disconnect events go to the derived class.
    /// </summary>
    public abstract class SioCore
    {
        private readonly string _clsName;
        private readonly object _socketLock = new object();

        public RaNodeUri ServerUri { get; protected set; }

        public TimeSpan ConnectionTimeout { get; protected set; } = TimeSpan.FromSeconds(20);

        protected Socket IoSocket { get; private set; }

        protected SioCore(string clsName)
        {
            _clsName = clsName;
        }

        protected string Cls(string method) => $"{_clsName}.{method}";

        /// <summary>
        /// Opens a new socket to ServerUri; query is added to the handshake's query string.
        /// </summary>
        public void Connect(string query)
        {
            lock (_socketLock)
            {
                CloseSocket();
                var options = new IO.Options
                {
                    ForceNew = true,
                    Reconnection = false,
                    AutoConnect = false,
                    Timeout = (long)ConnectionTimeout.TotalMilliseconds,
                    Transports = ImmutableList.Create("websocket"),
                    Query = ParseQuery(query)
                };
                Logger.Notice($"{Cls(nameof(Connect))} to {ServerUri}");
                IoSocket = IO.Socket(ServerUri.ToString(), options);
                IoSocketEventHandlersInit();
                IoSocket.Connect();
            }
        }

        private static System.Collections.Generic.Dictionary<string, string> ParseQuery(string query)
        {
            if (string.IsNullOrEmpty(query)) return null;
            var result = new System.Collections.Generic.Dictionary<string, string>();
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split('=', 2);
                result[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Closes the socket; its disconnect event still reaches OnSocketDisconnect.
        /// </summary>
        public void Disconnect(string reason)
        {
            Logger.Notice($"{Cls(nameof(Disconnect))}{(string.IsNullOrEmpty(reason) ? string.Empty : ": " + reason)}");
            lock (_socketLock)
            {
                IoSocket?.Disconnect();
            }
        }

        /// <summary>
        /// Drops the socket without raising its events, so that a new one can take its place.
        /// </summary>
        protected void CloseSocket()
        {
            var socket = IoSocket;
            IoSocket = null;
            if (socket == null) return;
            socket.Off();
            socket.Close();
        }

        protected virtual void IoSocketEventHandlersInit()
        {
            var socket = IoSocket;
            socket.On(Socket.EVENT_CONNECT, () => { if (socket == IoSocket) OnSocketConnect(); });
            socket.On(Socket.EVENT_CONNECT_ERROR, data => { if (socket == IoSocket) OnSocketConnectError(data); });
            socket.On(Socket.EVENT_CONNECT_TIMEOUT, data => { if (socket == IoSocket) OnSocketConnectError(data); });
            socket.On(Socket.EVENT_DISCONNECT, data => { if (socket == IoSocket) OnSocketClosed(data); });
        }

        /// <summary>
        /// The socket's disconnect event, with its reason.
        /// </summary>
        protected virtual void OnSocketClosed(object reason) => OnSocketDisconnect(reason);

        protected abstract void OnSocketConnect();

        protected abstract void OnSocketConnectError(object data);

        protected abstract void OnSocketDisconnect(object data);
    }

    public static class SioSocketExtensions
    {
        /// <summary>
        /// Emits an event whose JSON may carry byte arrays (sent as binary attachments).
        /// </summary>
        public static void EmitExt(this Socket socket, string eventName, JToken data)
        {
            if (socket == null) throw new InvalidOperationException($"{eventName}: no connection");
            socket.Emit(eventName, data);
        }
    }
}
