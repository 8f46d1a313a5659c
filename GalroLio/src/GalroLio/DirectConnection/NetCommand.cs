using System;
using System.IO;
using GalroLio.CommonHelpers;

namespace GalroLio.DirectConnection
{
    /// <summary>
    /// A command received on a local channel, with the client it came from.
    /// </summary>
    public class NetCommand
    {
        public BinaryCommand BinaryCommand { get; }

        /// <summary>
        /// The id of the client connection the command came in on; a reply sent with it goes back
        /// to that client.
        /// </summary>
        public string SourceId { get; }

        public RaChannelConnectionIdentity ConnectionIdentity { get; }

        public NetCommand(BinaryCommand binaryCommand, string sourceId, RaChannelConnectionIdentity connectionIdentity)
        {
            BinaryCommand = binaryCommand;
            SourceId = sourceId;
            ConnectionIdentity = connectionIdentity;
        }
    }

    public class NetCommandEventArgs : EventArgs
    {
        public NetCommand NetCommand { get; }

        public NetCommandEventArgs(NetCommand netCommand)
        {
            NetCommand = netCommand;
        }
    }

    /// <summary>
    /// A command name and its data. On the channel a command is a frame: an int length, then the
    /// name (int-length UTF-8 string) and the data (int-length bytes, -1 for none).
    /// </summary>
    public class BinaryCommand
    {
        /// <summary>
        /// Frames above this are taken as a broken stream.
        /// </summary>
        public const int MaxFrameLength = 64 * 1024 * 1024;

        public string Command { get; }
        public byte[] Data { get; }

        public BinaryCommand(string command, byte[] data)
        {
            Command = command;
            Data = data;
        }

        public byte[] ToFrame()
        {
            var payload = new ByteArrayBuilder();
            payload.AppendString(Command, typeof(int));
            payload.AppendBytes(Data, typeof(int));
            var body = payload.Data();
            var frame = new byte[4 + body.Length];
            BitConverter.TryWriteBytes(frame.AsSpan(0, 4), body.Length);
            body.CopyTo(frame, 4);
            return frame;
        }

        /// <summary>
        /// Reads one frame; null when the stream ends cleanly before a frame. A stream that ends
        /// inside a frame, or a frame that doesn't parse, throws InvalidDataException.
        /// </summary>
        public static BinaryCommand Read(Stream stream)
        {
            var header = new byte[4];
            var got = ReadAll(stream, header);
            if (got == 0)
                return null;
            if (got < 4)
                throw new InvalidDataException("truncated frame header");
            var length = BitConverter.ToInt32(header, 0);
            if (length < 0 || length > MaxFrameLength)
                throw new InvalidDataException($"bad frame length {length}");
            var body = new byte[length];
            if (ReadAll(stream, body) < length)
                throw new InvalidDataException("truncated frame");
            try
            {
                var extractor = new ByteArrayExtractor(body);
                return new BinaryCommand(extractor.GetString(typeof(int)), extractor.GetBytes(typeof(int)));
            }
            catch (EndOfStreamException)
            {
                throw new InvalidDataException("frame content is truncated");
            }
        }

        private static int ReadAll(Stream stream, byte[] buffer)
        {
            var total = 0;
            while (total < buffer.Length)
            {
                var n = stream.Read(buffer, total, buffer.Length - total);
                if (n == 0)
                    break;
                total += n;
            }
            return total;
        }
    }
}
