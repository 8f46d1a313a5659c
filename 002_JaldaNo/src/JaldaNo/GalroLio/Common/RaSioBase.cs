using System;
using System.Net.Sockets;
using System.Threading;
using JaldaNo;
using Quobject.SocketIoClientDotNet.Client;

namespace GalroLio.Common
{
    /// <summary>
    /// A connection to the socket.io relay that the configuration names (AppConfig.ServerConnectConfig),
    /// or to the node that the relay assigned, with its registration state. With the ping-timeout
    /// watch on, a connection that has heard nothing from the relay for longer than the relay's ping
    /// timeout is reported through OnSocketExpectingPingTimeout.
    /// </summary>
    public abstract class RaSioBase : SioCore, IDisposable
    {
        private static readonly TimeSpan PingTimeout = TimeSpan.FromSeconds(60);

        private readonly bool _clientMode;
        private Timer _pingWatch;
        private DateTime _lastHeardUtc;

        public SioState State { get; private set; } = SioState.Initial;

        public string StateError { get; private set; } = string.Empty;

        public event Action<SioState, string> StateChanged;

        protected RaSioBase(bool clientMode, string clsName) : base(clsName)
        {
            _clientMode = clientMode;
            var config = RaConfig.Instance.AppConfig.ServerConnectConfig;
            ServerUri = new RaNodeUri(AddressFamily.Unknown, config.Host, null, config.Port.ToString(), config.UseSsl);
            ConnectionTimeout = TimeSpan.FromSeconds(config.TimeoutSeconds);
        }

        protected string ConfigServerHostName => RaConfig.Instance.AppConfig.ServerConnectConfig.Host;

        public void Connect() => Connect(_clientMode ? "role=client" : "role=server");

        public void Disconnect() => Disconnect(string.Empty);

        protected void SetState(SioState state, string error)
        {
            State = state;
            StateError = error ?? string.Empty;
            StateChanged?.Invoke(state, StateError);
        }

        public void UpdateServerUri(RaNodeLocation location)
        {
            ServerUri = location.ToNodeUri();
        }

        /// <summary>
        /// Drops the current socket and connects anew.
        /// </summary>
        protected void ReplaceSocket()
        {
            Logger.Notice(Cls(nameof(ReplaceSocket)));
            Connect();
        }

        protected void SetPreventPingTimeoutMode(bool on)
        {
            _pingWatch?.Dispose();
            _pingWatch = null;
            if (!on) return;
            _lastHeardUtc = DateTime.UtcNow;
            _pingWatch = new Timer(_ =>
            {
                if (State == SioState.Initial || DateTime.UtcNow - _lastHeardUtc <= PingTimeout) return;
                _lastHeardUtc = DateTime.UtcNow;
                OnSocketExpectingPingTimeout();
            }, null, PingTimeout, TimeSpan.FromSeconds(10));
        }

        protected override void IoSocketEventHandlersInit()
        {
            base.IoSocketEventHandlersInit();
            IoSocket.On(Socket.EVENT_PONG, () => _lastHeardUtc = DateTime.UtcNow);
            IoSocket.On(Socket.EVENT_MESSAGE, () => _lastHeardUtc = DateTime.UtcNow);
        }

        protected virtual void OnSocketExpectingPingTimeout()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            SetPreventPingTimeoutMode(false);
            CloseSocket();
        }
    }
}
