using System;
using System.Security.Cryptography;
using GalroLio.Log;

namespace GalroLio.Common
{
    /// <summary>
    /// The service's RSA key pair, kept in the settings (ServerConfig.RsaPrivateKey): clients encrypt
    /// their session key with the public key, the service decrypts it here.
    /// </summary>
    public class RaRsaEncryptions
    {
        /// <summary>
        /// A key younger than this is kept by resets that depend on the timeout, so that a client still
        /// in its key exchange is not cut off.
        /// </summary>
        private static readonly TimeSpan RegenerationTimeout = TimeSpan.FromMinutes(10);

        private static readonly Lazy<RaRsaEncryptions> LazyInstance = new Lazy<RaRsaEncryptions>(() => new RaRsaEncryptions());
        public static RaRsaEncryptions Instance => LazyInstance.Value;

        private readonly object _lock = new object();
        private RSA _rsa;
        private string _loadedKey;
        private DateTime _loadedUtc;

        private RaRsaEncryptions()
        {
            Init();
        }

        /// <summary>
        /// Follows the key in the settings, which may have been reloaded or imported meanwhile: loads
        /// it when it is not the one loaded. When the settings have none, they keep the loaded key
        /// again, or a new one on the first start, and are saved.
        /// </summary>
        public void Init()
        {
            lock (_lock)
            {
                var config = RaConfig.Instance.ServerConfig;
                if (!string.IsNullOrEmpty(config.RsaPrivateKey))
                {
                    if (config.RsaPrivateKey != _loadedKey) Load(config.RsaPrivateKey);
                    return;
                }
                if (_loadedKey != null)
                    config.RsaPrivateKey = _loadedKey;
                else
                {
                    config.GetRsaPublicKeyBase64(true);
                    Load(config.RsaPrivateKey);
                }
                RaConfig.Instance.Save();
            }
        }

        /// <summary>
        /// The public key (SubjectPublicKeyInfo, Base64) of the key that Decrypt uses, which the
        /// settings keep.
        /// </summary>
        public string PublicKeyBase64()
        {
            lock (_lock)
            {
                Init();
                return Convert.ToBase64String(_rsa.ExportSubjectPublicKeyInfo());
            }
        }

        public byte[] Decrypt(byte[] data)
        {
            try
            {
                lock (_lock)
                {
                    Init();
                    return _rsa.Decrypt(data, RSAEncryptionPadding.OaepSHA256);
                }
            }
            catch (CryptographicException e)
            {
                Logger.Notice($"RaRsaEncryptions.Decrypt: {e.Message}");
                return null;
            }
        }

        public bool RegenerationTimeoutExpired(bool log)
        {
            bool expired;
            lock (_lock) expired = DateTime.UtcNow - _loadedUtc > RegenerationTimeout;
            if (log) Logger.Notice($"RaRsaEncryptions.RegenerationTimeoutExpired: {expired}");
            return expired;
        }

        /// <summary>
        /// Makes a new key pair; with save the settings keep it.
        /// </summary>
        public void Reset(bool save)
        {
            lock (_lock)
            {
                RaConfig.Instance.ServerConfig.GetRsaPublicKeyBase64(true);
                Load(RaConfig.Instance.ServerConfig.RsaPrivateKey);
                if (save) RaConfig.Instance.Save();
            }
        }

        private void Load(string privateKeyBase64)
        {
            var rsa = RSA.Create();
            rsa.ImportRSAPrivateKey(Convert.FromBase64String(privateKeyBase64), out _);
            _rsa?.Dispose();
            _rsa = rsa;
            _loadedKey = privateKeyBase64;
            _loadedUtc = DateTime.UtcNow;
        }
    }
}
