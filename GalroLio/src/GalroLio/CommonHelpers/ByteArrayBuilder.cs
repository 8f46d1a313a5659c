using System;
using System.IO;
using System.Text;

namespace GalroLio.CommonHelpers
{
    /// <summary>
    /// Builds the data of a binary command: little-endian numbers, and UTF-8 strings after a length of
    /// the type given (byte, short or int), where the largest byte length or -1 marks a null string.
    /// </summary>
    public class ByteArrayBuilder
    {
        private readonly MemoryStream _stream = new MemoryStream();
        private readonly BinaryWriter _writer;

        public ByteArrayBuilder()
        {
            _writer = new BinaryWriter(_stream, Encoding.UTF8);
        }

        public void AppendString(string value, Type lengthType) =>
            AppendBytes(value == null ? null : Encoding.UTF8.GetBytes(value), lengthType);

        /// <summary>
        /// Raw bytes after a length of the type given; null as for strings.
        /// </summary>
        public void AppendBytes(byte[] bytes, Type lengthType)
        {
            if (lengthType == typeof(byte))
            {
                if (bytes != null && bytes.Length >= byte.MaxValue)
                    throw new ArgumentOutOfRangeException(nameof(bytes), "too long for a byte length");
                _writer.Write(bytes == null ? byte.MaxValue : (byte)bytes.Length);
            }
            else if (lengthType == typeof(short))
            {
                if (bytes != null && bytes.Length > short.MaxValue)
                    throw new ArgumentOutOfRangeException(nameof(bytes), "too long for a short length");
                _writer.Write(bytes == null ? (short)-1 : (short)bytes.Length);
            }
            else if (lengthType == typeof(int))
            {
                _writer.Write(bytes == null ? -1 : bytes.Length);
            }
            else
            {
                throw new ArgumentException("length type must be byte, short or int", nameof(lengthType));
            }

            if (bytes != null)
                _writer.Write(bytes);
        }

        public void AppendInt(int value) => _writer.Write(value);

        public void AppendLong(long value) => _writer.Write(value);

        public void AppendBool(bool value) => _writer.Write(value);

        public void AppendByte(byte value) => _writer.Write(value);

        public byte[] Data()
        {
            _writer.Flush();
            return _stream.ToArray();
        }
    }
}
