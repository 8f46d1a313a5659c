using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GalroLio.CommonHelpers;

namespace GalroLio.DirectConnection
{
    /// <summary>
    /// One connected local channel: frames out under a lock, frames in on a reader thread.
    /// </summary>
    internal class NetChannel
    {
        /// <summary>
        /// The first frame a client sends: its identity (byte type, byte-length id).
        /// </summary>
        internal const string IdentityCommand = "CONN-ID";

        private readonly Socket _socket;
        private readonly NetworkStream _stream;
        private readonly object _writeLock = new object();

        public string SourceId { get; }
        public RaChannelConnectionIdentity Identity { get; set; } = new RaChannelConnectionIdentity();

        public NetChannel(Socket socket, string sourceId)
        {
            _socket = socket;
            _stream = new NetworkStream(socket, true);
            SourceId = sourceId;
        }

        public static Socket NewListener(string fileName, out int port)
        {
            port = 0;
            if (OperatingSystem.IsWindows())
            {
                var tcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                tcp.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                tcp.Listen(16);
                port = ((IPEndPoint)tcp.LocalEndPoint).Port;
                return tcp;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.Delete(fileName);
            var unix = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
            unix.Bind(new UnixDomainSocketEndPoint(fileName));
            unix.Listen(16);
            // Session processes of any user connect to the service's channels.
            File.SetUnixFileMode(fileName, (UnixFileMode)Convert.ToInt32("666", 8));
            return unix;
        }

        /// <summary>
        /// A Unix socket at fileName, or on Windows the loopback TCP port.
        /// </summary>
        public static NetChannel Connect(string fileName, int port)
        {
            Socket socket;
            if (OperatingSystem.IsWindows())
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket.Connect(new IPEndPoint(IPAddress.Loopback, port));
            }
            else
            {
                socket = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
                socket.Connect(new UnixDomainSocketEndPoint(fileName));
            }
            return new NetChannel(socket, null);
        }

        public void Send(BinaryCommand command)
        {
            var frame = command.ToFrame();
            lock (_writeLock)
            {
                _stream.Write(frame, 0, frame.Length);
            }
        }

        public void SendIdentity(RaChannelConnectionIdentity identity)
        {
            var data = new ByteArrayBuilder();
            data.AppendByte((byte)identity.Type);
            data.AppendString(identity.Id, typeof(byte));
            Send(new BinaryCommand(IdentityCommand, data.Data()));
        }

        public static RaChannelConnectionIdentity ReadIdentity(BinaryCommand command)
        {
            var extractor = new ByteArrayExtractor(command.Data);
            return new RaChannelConnectionIdentity((RaChannelConnectionType)extractor.GetByte(), extractor.GetString(typeof(byte)));
        }

        /// <summary>
        /// Null at the end of the stream; InvalidDataException on a broken frame.
        /// </summary>
        public BinaryCommand Receive() => BinaryCommand.Read(_stream);

        public void Close()
        {
            try
            {
                _socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            _stream.Dispose();
        }
    }
}
