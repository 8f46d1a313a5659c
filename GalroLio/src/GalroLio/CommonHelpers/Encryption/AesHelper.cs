using System;
using System.Security.Cryptography;
using System.Text;

namespace GalroLio.CommonHelpers.Encryption
{
    /// <summary>
    /// AES-256-CBC of a text for a web page of the vendor: Base64 of the random IV and the cipher
    /// text. The key is a pass phrase (hashed with SHA-256 to the key), or the key's bytes in Base64.
    /// </summary>
    public static class AesHelper
    {
        public static string Encrypt(string plainText, string key, bool keyIsBase64)
        {
            using var aes = Aes.Create();
            aes.Key = keyIsBase64 ? Convert.FromBase64String(key) : SHA256.HashData(Encoding.UTF8.GetBytes(key));
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            var result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return Convert.ToBase64String(result);
        }
    }
}
