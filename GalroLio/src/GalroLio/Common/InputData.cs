using System;
using System.Security.Cryptography;
using System.Text;
using GalroLio.CommonHelpers;

namespace GalroLio.Common
{
    /// <summary>
    /// Whether the remote side's user is at the computer.
    /// </summary>
    public enum IdleMode : byte
    {
        Active,
        Idle
    }

    /// <summary>
    /// One mouse event from the viewer: the monitor, the position on it, the button flags and the
    /// wheel delta. Encoded as five ints in that order.
    /// </summary>
    public class RaMouseData
    {
        public int MonitorIndex;
        public int X;
        public int Y;
        public int Flags;
        public int WheelDelta;

        public byte[] Encode()
        {
            var builder = new ByteArrayBuilder();
            builder.AppendInt(MonitorIndex);
            builder.AppendInt(X);
            builder.AppendInt(Y);
            builder.AppendInt(Flags);
            builder.AppendInt(WheelDelta);
            return builder.Data();
        }

        /// <summary>
        /// Short data throws EndOfStreamException.
        /// </summary>
        public void Decode(byte[] data)
        {
            var extractor = new ByteArrayExtractor(data);
            MonitorIndex = extractor.GetInt();
            X = extractor.GetInt();
            Y = extractor.GetInt();
            Flags = extractor.GetInt();
            WheelDelta = extractor.GetInt();
        }
    }

    /// <summary>
    /// One key event from the viewer: the virtual key, the scan code and the flags (key up, extended).
    /// Encoded as three ints in that order.
    /// </summary>
    public class RaKeyboardData
    {
        public int VirtualKeyCode;
        public int ScanCode;
        public int Flags;

        public byte[] Encode()
        {
            var builder = new ByteArrayBuilder();
            builder.AppendInt(VirtualKeyCode);
            builder.AppendInt(ScanCode);
            builder.AppendInt(Flags);
            return builder.Data();
        }

        /// <summary>
        /// Short data throws EndOfStreamException.
        /// </summary>
        public void Decode(byte[] data)
        {
            var extractor = new ByteArrayExtractor(data);
            VirtualKeyCode = extractor.GetInt();
            ScanCode = extractor.GetInt();
            Flags = extractor.GetInt();
        }
    }

    /// <summary>
    /// Keys and passwords on the local channel between the engine and the session helper: AES key
    /// wrap (CrypterApi.AES) under a key that both sides derive from the product id.
    /// </summary>
    public class SdEncryption
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes(RaConfigStatic.ProductId + ".sd"));

        public byte[] Encrypt(byte[] data) => CrypterApi.AES.Wrap(data, Key);

        /// <summary>
        /// Data that wasn't encrypted with this key throws InvalidCipherTextException.
        /// </summary>
        public byte[] Decrypt(byte[] data) => CrypterApi.AES.Unwrap(data, Key);
    }
}
