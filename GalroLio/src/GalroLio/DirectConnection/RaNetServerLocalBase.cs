using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GalroLio.Log;

namespace GalroLio.DirectConnection
{
    /// <summary>
    /// A local channel server: NetStart listens on a Unix socket at the file name given (on Windows on
    /// a loopback TCP port, OpenedPort, which the caller publishes). Each client names its identity
    /// first; its commands then reach OnNetCommand one after another on the client's own thread.
    /// OnNetClientsDisconnected follows when the last client has gone.
    /// </summary>
    public abstract class RaNetServerLocalBase
    {
        private const string LogSource = "RA_NET";

        private readonly object _lock = new object();
        private readonly List<NetChannel> _clients = new List<NetChannel>();
        private readonly ManualResetEventSlim _clientConnected = new ManualResetEventSlim(false);
        private Socket _listener;
        private string _fileName;
        private long _nextSourceId;

        protected string ServerId { get; }
        protected string Prefix { get; }
        protected RaChannelConnectionIdentity Identity { get; }
        protected string ClsName { get; }

        public int OpenedPort { get; private set; }

        /// <summary>
        /// Whether a client is connected.
        /// </summary>
        public bool NetInUse
        {
            get
            {
                lock (_lock)
                {
                    return _clients.Count > 0;
                }
            }
        }

        protected RaNetServerLocalBase(string serverId, string prefix, RaChannelConnectionIdentity identity, string name)
        {
            ServerId = serverId;
            Prefix = prefix;
            Identity = identity;
            ClsName = name;
        }

        protected abstract void OnNetCommand(object sender, NetCommandEventArgs e);

        protected abstract void OnNetClientsDisconnected();

        public void NetStart(string fileName)
        {
            lock (_lock)
            {
                if (_listener != null)
                    return;
                _listener = NetChannel.NewListener(fileName, out var port);
                _fileName = fileName;
                OpenedPort = port;
            }
            var listener = _listener;
            new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = ClsName + ".Accept" }.Start();
            AppLog.Instance.Notice(LogSource, $"{ClsName}.NetStart: {(OperatingSystem.IsWindows() ? "port " + OpenedPort : fileName)}");
        }

        /// <summary>
        /// Closes the listener and every client, and removes the socket file.
        /// </summary>
        public void NetStop()
        {
            NetChannel[] clients;
            lock (_lock)
            {
                if (_listener == null)
                    return;
                _listener.Close();
                _listener = null;
                clients = _clients.ToArray();
                _clients.Clear();
                _clientConnected.Reset();
                OpenedPort = 0;
            }
            foreach (var client in clients)
                client.Close();
            if (!OperatingSystem.IsWindows() && _fileName != null)
                File.Delete(_fileName);
            AppLog.Instance.Notice(LogSource, $"{ClsName}.NetStop");
        }

        /// <summary>
        /// Waits until a client is connected.
        /// </summary>
        public bool NetWaitForConnections(int timeoutMs) => _clientConnected.Wait(timeoutMs);

        /// <summary>
        /// To the client that sourceId names; without one, to the clients that identity matches (all
        /// with none). Returns whether it reached a client.
        /// </summary>
        public bool SendNetCommand(string command, byte[] data = null, RaChannelConnectionIdentity identity = null, string sourceId = null)
        {
            List<NetChannel> targets;
            lock (_lock)
            {
                targets = sourceId != null
                    ? _clients.Where(c => c.SourceId == sourceId).ToList()
                    : _clients.Where(c => identity == null || identity.Matches(c.Identity)).ToList();
            }

            var binaryCommand = new BinaryCommand(command, data);
            var sent = false;
            foreach (var client in targets)
            {
                try
                {
                    client.Send(binaryCommand);
                    sent = true;
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
                {
                    AppLog.Instance.Warn(LogSource, $"{ClsName}.SendNetCommand({command}) to {client.SourceId}: {e.Message}");
                }
            }
            return sent;
        }

        private void AcceptLoop(Socket listener)
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = listener.Accept();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }

                var client = new NetChannel(socket, Interlocked.Increment(ref _nextSourceId).ToString());
                new Thread(() => ClientLoop(client)) { IsBackground = true, Name = ClsName + ".Client" + client.SourceId }.Start();
            }
        }

        private void ClientLoop(NetChannel client)
        {
            var joined = false;
            try
            {
                var first = client.Receive();
                if (first == null || first.Command != NetChannel.IdentityCommand)
                    throw new InvalidDataException("no identity");
                client.Identity = NetChannel.ReadIdentity(first);

                lock (_lock)
                {
                    if (_listener == null)
                        return;
                    _clients.Add(client);
                    _clientConnected.Set();
                    joined = true;
                }

                BinaryCommand command;
                while ((command = client.Receive()) != null)
                {
                    try
                    {
                        OnNetCommand(this, new NetCommandEventArgs(new NetCommand(command, client.SourceId, client.Identity)));
                    }
                    catch (Exception e)
                    {
                        AppLog.Instance.Error(LogSource, $"{ClsName}.OnNetCommand({command.Command})", e);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is SocketException || e is ObjectDisposedException || e is EndOfStreamException)
            {
                AppLog.Instance.Warn(LogSource, $"{ClsName}: client {client.SourceId} dropped: {e.Message}");
            }
            finally
            {
                client.Close();
                Leave(client, joined);
            }
        }

        private void Leave(NetChannel client, bool joined)
        {
            bool last;
            lock (_lock)
            {
                if (!joined || !_clients.Remove(client))
                    return;
                last = _clients.Count == 0;
                if (last)
                    _clientConnected.Reset();
            }
            if (last)
            {
                try
                {
                    OnNetClientsDisconnected();
                }
                catch (Exception e)
                {
                    AppLog.Instance.Error(LogSource, $"{ClsName}.OnNetClientsDisconnected", e);
                }
            }
        }
    }
}
