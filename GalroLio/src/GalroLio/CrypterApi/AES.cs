using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace GalroLio.CrypterApi
{
    /// <summary>
    /// AES key wrap with padding (RFC 5649), so data of any length can be wrapped.
    /// </summary>
    public static class AES
    {
        public static byte[] Wrap(byte[] data, byte[] key)
        {
            var engine = new AesWrapPadEngine();
            engine.Init(true, new KeyParameter(key));
            return engine.Wrap(data, 0, data.Length);
        }

        /// <summary>
        /// Throws InvalidCipherTextException when the data wasn't wrapped with this key.
        /// </summary>
        public static byte[] Unwrap(byte[] data, byte[] key)
        {
            var engine = new AesWrapPadEngine();
            engine.Init(false, new KeyParameter(key));
            return engine.Unwrap(data, 0, data.Length);
        }
    }
}
