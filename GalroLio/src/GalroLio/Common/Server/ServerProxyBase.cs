using System;
using GalroLio.CommonHelpers;

namespace GalroLio.Common.Server
{
    /// <summary>
    /// Passes events on over a channel through the owner's send function.
    /// </summary>
    public class ServerProxyBase
    {
        public delegate bool SendCommandDelegate(string command, byte[] data, object reqNetCommand);

        protected readonly SendCommandDelegate SendCommand;

        public ServerProxyBase(SendCommandDelegate sendCommand)
        {
            SendCommand = sendCommand;
        }
    }

    /// <summary>
    /// A proxy for one client's file transfer.
    /// </summary>
    public class FileTransferProxyBase : ServerProxyBase
    {
        public string ClientId { get; }

        public FileTransferProxyBase(string clientId, SendCommandDelegate sendCommand) : base(sendCommand)
        {
            ClientId = clientId;
        }
    }

    public delegate void SoundItemDataEventHandler(ISoundItem sender, SoundItemDataEventArgs e);

    /// <summary>
    /// One sound stream of the engine.
    /// </summary>
    public interface ISoundItem
    {
        string Key { get; }
        event SoundItemDataEventHandler IncomingSoundDataEventHandler;
        event EventHandler SoundDisconnectEventHandler;
        void UpdateExternalAudioParameters(RaAudioParameters parameters);
        void Connect();
        void Disconnect();
        void SendData(SoundItemDataEventArgs data);
    }

    /// <summary>
    /// A block of sound samples with its sequence number.
    /// </summary>
    public class SoundItemDataEventArgs : EventArgs
    {
        public long Sequence;
        public byte[] Samples;

        public byte[] BinaryBuild()
        {
            var builder = new ByteArrayBuilder();
            builder.AppendLong(Sequence);
            builder.AppendBytes(Samples, typeof(int));
            return builder.Data();
        }

        public static SoundItemDataEventArgs BinaryParse(byte[] data)
        {
            var extractor = new ByteArrayExtractor(data);
            return new SoundItemDataEventArgs { Sequence = extractor.GetLong(), Samples = extractor.GetBytes(typeof(int)) };
        }
    }
}
