/*
 * Encrypts a string with DES under a fixed key and IV and returns the ciphertext as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace GalroLio.CorpServices
{
    public class EncryptUtils
    {
        public static string EncryptData(string data)
        {
            byte[] encryptedBytes;
#pragma warning disable CA5349
            using (DES desAlg = DES.Create())
            {
                desAlg.Key = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
                desAlg.IV = new byte[] { 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 };
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (CryptoStream ctStream = new CryptoStream(mStream,
                        desAlg.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        using (StreamWriter encryptWriter = new StreamWriter(ctStream))
                        {
                            // WriteLine appends the platform newline, so the encrypted plaintext
                            // is data plus that newline.
                            encryptWriter.WriteLine(data);
                        }
                        // Disposing the writer has already closed the CryptoStream, which writes
                        // the final padded block; ToArray still works on the closed MemoryStream.
                        encryptedBytes = mStream.ToArray();
                    }
                }
            }
#pragma warning restore CA5349

            return Convert.ToBase64String(encryptedBytes);
        }
    }
}
