using System;
using System.Net.Sockets;
using JaldaNo;

namespace GalroLio.Common
{
    /// <summary>
    /// A connection to the socket.io relay that the configuration names (AppConfig.ServerConnectConfig),
    /// or to the node that the relay assigned, with its registration state. In prevent-ping-timeout
    /// mode a connection that the relay dropped for a missed ping (a sleeping timer, as macOS does
    /// to daemons) is reported through OnSocketExpectingPingTimeout, so that the owner replaces it.
    /// </summary>
    public abstract class RaSioBase : SioCore, IDisposable
    {
        private readonly bool _clientMode;
        private volatile bool _preventPingTimeout;

        public SioState State { get; private set; } = SioState.Initial;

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

        /// <summary>
        /// A state reached through an error (a refusal, a disconnect's reason) logs the error.
        /// </summary>
        protected void SetState(SioState state, string error)
        {
            State = state;
            if (!string.IsNullOrEmpty(error)) Logger.Notice($"{Cls(nameof(SetState))}({state}): {error}");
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
            _preventPingTimeout = on;
        }

        protected override void OnSocketClosed(object reason)
        {
            if (_preventPingTimeout && (reason as string) == "ping timeout")
                OnSocketExpectingPingTimeout();
            else
                base.OnSocketClosed(reason);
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
            CloseSocket();
        }
    }
}
