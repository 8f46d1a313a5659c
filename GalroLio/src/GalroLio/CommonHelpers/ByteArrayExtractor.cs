using System;
using System.IO;
using System.Text;

namespace GalroLio.CommonHelpers
{
    /// <summary>
    /// Reads what ByteArrayBuilder wrote, in the same order. Reading past the end throws
    /// EndOfStreamException.
    /// </summary>
    public class ByteArrayExtractor
    {
        private readonly BinaryReader _reader;

        public ByteArrayExtractor(byte[] data)
        {
            _reader = new BinaryReader(new MemoryStream(data ?? Array.Empty<byte>()), Encoding.UTF8);
        }

        public string GetString(Type lengthType)
        {
            var bytes = GetBytes(lengthType);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public byte[] GetBytes(Type lengthType)
        {
            int length;
            if (lengthType == typeof(byte))
            {
                var b = _reader.ReadByte();
                length = b == byte.MaxValue ? -1 : b;
            }
            else if (lengthType == typeof(short))
            {
                length = _reader.ReadInt16();
            }
            else if (lengthType == typeof(int))
            {
                length = _reader.ReadInt32();
            }
            else
            {
                throw new ArgumentException("length type must be byte, short or int", nameof(lengthType));
            }

            return length < 0 ? null : ReadExactly(length);
        }

        /// <summary>
        /// Whether size more bytes are left.
        /// </summary>
        public bool CanExtract(int size) => _reader.BaseStream.Length - _reader.BaseStream.Position >= size;

        public short GetShort() => _reader.ReadInt16();

        public int GetInt() => _reader.ReadInt32();

        public long GetLong() => _reader.ReadInt64();

        public bool GetBool() => _reader.ReadBoolean();

        public byte GetByte() => _reader.ReadByte();

        private byte[] ReadExactly(int length)
        {
            var bytes = _reader.ReadBytes(length);
            if (bytes.Length != length)
                throw new EndOfStreamException();
            return bytes;
        }
    }
}
