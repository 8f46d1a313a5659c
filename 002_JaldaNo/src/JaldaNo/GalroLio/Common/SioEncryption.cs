using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace GalroLio.Common
{
    /// <summary>
    /// The session keys that clients sent in their key exchange (AES-GCM, 16/24/32 bytes). Data to a
    /// client is encrypted with its key: nonce (12) | tag (16) | cipher text. Data from a client is
    /// decrypted with the key whose tag matches. In manual mode the callers choose what to encrypt.
    /// </summary>
    public static class SioEncryption
    {
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private static readonly object Lock = new object();
        private static readonly List<byte[]> Keys = new List<byte[]>();

        public static bool Enabled { get; set; }

        public static bool ManualMode { get; private set; }

        public static void SetManualMode() => ManualMode = true;

        public static int AddKey(byte[] key)
        {
            lock (Lock)
            {
                Keys.Add(key);
                return Keys.Count - 1;
            }
        }

        public static void Clear()
        {
            lock (Lock)
            {
                Keys.Clear();
                Enabled = false;
            }
        }

        public static byte[] Encrypt(byte[] data, int keyIndex)
        {
            byte[] key;
            lock (Lock) key = Keys[keyIndex];
            var result = new byte[NonceSize + TagSize + data.Length];
            var nonce = result.AsSpan(0, NonceSize);
            RandomNumberGenerator.Fill(nonce);
            using var aes = new AesGcm(key, TagSize);
            aes.Encrypt(nonce, data, result.AsSpan(NonceSize + TagSize), result.AsSpan(NonceSize, TagSize));
            return result;
        }

        /// <summary>
        /// Without encryption the data comes back as it is; with it, data that no key opens throws.
        /// </summary>
        public static byte[] Decrypt(byte[] data)
        {
            if (!Enabled) return data;
            List<byte[]> keys;
            lock (Lock) keys = new List<byte[]>(Keys);
            if (data.Length < NonceSize + TagSize) throw new CryptographicException("encrypted data too short");
            var plain = new byte[data.Length - NonceSize - TagSize];
            foreach (var key in keys)
            {
                try
                {
                    using var aes = new AesGcm(key, TagSize);
                    aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize), plain);
                    return plain;
                }
                catch (CryptographicException)
                {
                }
            }
            throw new CryptographicException("no session key opens the data");
        }
    }
}
