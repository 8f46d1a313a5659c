// Stand-in for the support library's string encryption (obfuscated namespace C) that 005's licence
// activation calls to encrypt the trial confirmation's parameters (AbstractLicenseActivation.CallConfirmUrl).
// That library is not in the tree; here it is plain AES-CBC from .NET.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace C
{
    /// <summary>
    /// The support library's string encryption: AES-CBC with a key made from the password
    /// (SHA-256), a random IV before the cipher text, base64.
    /// </summary>
    public static class CZ
    {
        /// <summary>
        /// unicode picks UTF-16 text bytes instead of UTF-8.
        /// </summary>
        public static string A(string text, string password, bool unicode)
        {
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(password));
            aes.GenerateIV();
            var bytes = (unicode ? Encoding.Unicode : Encoding.UTF8).GetBytes(text);
            return Convert.ToBase64String(aes.IV.Concat(aes.EncryptCbc(bytes, aes.IV)).ToArray());
        }
    }
}
