using System;
using GalroLio.CommonHelpers;

namespace GalroLio.Common
{
    public enum RaSoundState : byte
    {
        Unmuted,
        Muted,
        Speaker,
        RaMuted
    }

    [Serializable]
    public class RaAudioParameters : ToAndFromString<RaAudioParameters>
    {
        public int SampleRate;
        public int Channels;
        /// <summary>Whether the client hears the session's sound and may speak into it.</summary>
        public bool CanHear;
        public bool CanSpeak;

        public RaAudioParameters()
        {
        }

        public RaAudioParameters(bool canHear, bool canSpeak)
        {
            CanHear = canHear;
            CanSpeak = canSpeak;
        }
    }

    /// <summary>
    /// The monitors a session shows and how.
    /// </summary>
    [Serializable]
    public partial class ScreenConfig : ScreenViewConfigBase
    {
    }

    /// <summary>
    /// Clipboard content passed between the sides: a format name and its bytes.
    /// </summary>
    public class RaClipboardData
    {
        public string Format;
        public byte[] Data;

        public byte[] ToBinary()
        {
            var builder = new ByteArrayBuilder();
            builder.AppendString(Format, typeof(short));
            builder.AppendBytes(Data, typeof(int));
            return builder.Data();
        }

        public static RaClipboardData FromBinary(byte[] binary)
        {
            var extractor = new ByteArrayExtractor(binary);
            return new RaClipboardData { Format = extractor.GetString(typeof(short)), Data = extractor.GetBytes(typeof(int)) };
        }
    }

    /// <summary>
    /// Where the engine's sound goes: to the app through the service, and the app's sound back.
    /// </summary>
    public interface IAudioEventsHandler
    {
        void AddSoundItem(Server.ISoundItem soundItem);
        void RemoveSoundItem(string soundKey);
        void UpdateExternalAudioParameters(string soundKey, RaAudioParameters parameters);
        void SetForwardedSoundOutEnabled(bool value);
        void Connect();
        void Disconnect();
        void SendData(byte[] data);
    }
}
