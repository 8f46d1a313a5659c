using System;
using System.Security.Cryptography;

namespace GalroLio.Common
{
    /// <summary>
    /// Checks an RSA public key as a computer gives it out (RaServerConfig.GetRsaPublicKeyBase64:
    /// SubjectPublicKeyInfo in Base64).
    /// </summary>
    public static class RsaEncryption
    {
        public static bool ValidateBase64(string publicKeyBase64, out string error)
        {
            error = null;
            if (string.IsNullOrWhiteSpace(publicKeyBase64))
            {
                error = "The public key is not specified.";
                return false;
            }
            try
            {
                using var rsa = RSA.Create();
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKeyBase64.Trim()), out _);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                error = "The public key is not valid: " + e.Message;
                return false;
            }
        }
    }
}
