using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using GalroLio.Log;

namespace GalroLio.DirectConnection
{
    /// <summary>
    /// The client side of a local channel (RaNetServerLocalBase): connects, names its identity, sends
    /// commands and hands the ones it receives to OnNetCommand on its reader thread.
    /// </summary>
    public abstract class RaNetClientLocalBase
    {
        private const string LogSource = "RA_NET";

        private readonly RaChannelConnectionIdentity _identity;
        private readonly object _lock = new object();
        private NetChannel _channel;

        protected string ClsName { get; }

        protected RaNetClientLocalBase(RaChannelConnectionIdentity identity, string name)
        {
            _identity = identity;
            ClsName = name;
        }

        public bool NetConnected
        {
            get
            {
                lock (_lock)
                {
                    return _channel != null;
                }
            }
        }

        protected abstract void OnNetCommand(object sender, NetCommandEventArgs e);

        protected virtual void OnNetDisconnected()
        {
        }

        /// <summary>
        /// Connects to the server's socket file (on Windows to its port); true when connected.
        /// </summary>
        public bool NetConnect(string fileName, int port = 0)
        {
            lock (_lock)
            {
                if (_channel != null)
                    return true;
                try
                {
                    _channel = NetChannel.Connect(fileName, port);
                    _channel.SendIdentity(_identity);
                }
                catch (Exception e) when (e is SocketException || e is IOException)
                {
                    AppLog.Instance.Warn(LogSource, $"{ClsName}.NetConnect({fileName}): {e.Message}");
                    _channel = null;
                    return false;
                }
                var channel = _channel;
                new Thread(() => ReadLoop(channel)) { IsBackground = true, Name = ClsName + ".Read" }.Start();
                return true;
            }
        }

        public void NetDisconnect()
        {
            NetChannel channel;
            lock (_lock)
            {
                channel = _channel;
                _channel = null;
            }
            channel?.Close();
        }

        public bool SendNetCommand(string command, byte[] data = null)
        {
            NetChannel channel;
            lock (_lock)
            {
                channel = _channel;
            }
            if (channel == null)
                return false;
            try
            {
                channel.Send(new BinaryCommand(command, data));
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
                AppLog.Instance.Warn(LogSource, $"{ClsName}.SendNetCommand({command}): {e.Message}");
                return false;
            }
        }

        private void ReadLoop(NetChannel channel)
        {
            try
            {
                BinaryCommand command;
                while ((command = channel.Receive()) != null)
                {
                    try
                    {
                        OnNetCommand(this, new NetCommandEventArgs(new NetCommand(command, null, null)));
                    }
                    catch (Exception e)
                    {
                        AppLog.Instance.Error(LogSource, $"{ClsName}.OnNetCommand({command.Command})", e);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is SocketException || e is ObjectDisposedException)
            {
            }

            lock (_lock)
            {
                if (_channel != channel)
                    return;
                _channel = null;
            }
            channel.Close();
            OnNetDisconnected();
        }
    }
}
