/*
 * Derives a 16-byte key once per instance with PBKDF2 over SHA-1 (empty salt, 100 iterations) and
 * uses it with the crypter library's AES wrap and unwrap routines. The string overloads convert
 * through UTF-8 and Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace GalroLio.CorpServices
{
    public class MacBackupCredEncryption
    {
        private const int Iterations = 100;
        private readonly byte[] _key;
        private string Password = @"KEY_DERIVATION_PASSWORD_PLACEHOLDER";

        public MacBackupCredEncryption()
        {
#pragma warning disable CA5350
            using (var sha1 = SHA1.Create())
            {
                // The range keeps the first 16 bytes of the derived output, giving a 128-bit AES
                // key.
                _key = GalroLio.MacOsApi.PBKDF2.Key(Password, Array.Empty<byte>(), Iterations, sha1)[..16];
            }
#pragma warning restore CA5350
        }

        public string Encrypt(string source)
        {
            var bytes = Encoding.UTF8.GetBytes(source);
            return Convert.ToBase64String(Encrypt(bytes));
        }

        public byte[] Encrypt(byte[] source)
        {
            return GalroLio.CrypterApi.AES.Wrap(source, _key);
        }

        /// <summary>
        /// Base64 decode, unwrap, then UTF-8 decode; input that is not Base64 throws
        /// FormatException.
        /// </summary>
        public string Decrypt(string source)
        {
            var cipherText = Convert.FromBase64String(source);
            var dataBytes = Decrypt(cipherText);
            return Encoding.UTF8.GetString(dataBytes);
        }

        public byte[] Decrypt(byte[] source)
        {
            return GalroLio.CrypterApi.AES.Unwrap(source, _key);
        }
    }
}
