using System;
using System.Security.Cryptography;

namespace GalroLio.MacOsApi
{
    /// <summary>
    /// PBKDF2 (RFC 8018) with HMAC over the given hash; the key is one hash block long.
    /// </summary>
    public class PBKDF2
    {
        public static byte[] Key(string password, byte[] salt, int iterations, HashAlgorithm hashAlgorithm)
        {
            HashAlgorithmName name = hashAlgorithm switch
            {
                SHA1 => HashAlgorithmName.SHA1,
                SHA256 => HashAlgorithmName.SHA256,
                SHA384 => HashAlgorithmName.SHA384,
                SHA512 => HashAlgorithmName.SHA512,
                _ => throw new NotSupportedException(hashAlgorithm.GetType().Name)
            };
            return Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, name, hashAlgorithm.HashSize / 8);
        }
    }
}
