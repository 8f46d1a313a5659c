using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// This machine as a remote-access server: its id, unattended access, passwords and keys.
    /// </summary>
    public class ServerConfig
    {
        public string Id { get; set; }
        public bool IsEncryptionRequired { get; set; }
        public bool UnattendedAccessEnabled { get; set; }
        public bool PreventIncomingConnection { get; set; }
        public bool CommandLineAccessEnabled { get; set; }

        /// <summary>
        /// The private RSA key (PKCS#1, Base64) whose public half clients encrypt with.
        /// </summary>
        public string RsaPrivateKey { get; set; }

        public CustomPasswordsConfig CustomPasswords { get; set; } = new CustomPasswordsConfig();
        public PasswordConfig Password { get; set; } = new PasswordConfig();
        public TwoFaConfig TwoFa { get; set; } = new TwoFaConfig();

        /// <summary>
        /// How an unattended client joins the session of a logged-on user.
        /// </summary>
        public JoinSessionMode JoinSessionMode { get; set; } = JoinSessionMode.UserConfirmation;

        public UnattendedAccessDisconnectConfig UnattendedAccessDisconnectConfig { get; set; } = new UnattendedAccessDisconnectConfig();

        /// <summary>
        /// The remote command line is open only while unattended access is.
        /// </summary>
        [JsonIgnore]
        public bool CommandLineAccessEnabledExt => CommandLineAccessEnabled && UnattendedAccessEnabled;

        public void GenerateNewId()
        {
            Id = RandomNumberGenerator.GetInt32(100_000_000, 1_000_000_000).ToString();
        }

        /// <summary>
        /// Turns unattended access on with the given encryption and command-line settings; returns
        /// whether anything changed.
        /// </summary>
        public bool ConfigureUnattendedAccess(bool encrypted, bool enabled, bool commandLine)
        {
            var changed = IsEncryptionRequired != encrypted || UnattendedAccessEnabled != enabled || CommandLineAccessEnabled != commandLine;
            IsEncryptionRequired = encrypted;
            UnattendedAccessEnabled = enabled;
            CommandLineAccessEnabled = commandLine;
            return changed;
        }

        /// <summary>
        /// The public key (SubjectPublicKeyInfo, Base64); a key pair is made when there is none or a
        /// new one is asked for.
        /// </summary>
        public string GetRsaPublicKeyBase64(bool newKey)
        {
            using var rsa = RSA.Create(2048);
            if (newKey || string.IsNullOrEmpty(RsaPrivateKey))
                RsaPrivateKey = Convert.ToBase64String(rsa.ExportRSAPrivateKey());
            else
                rsa.ImportRSAPrivateKey(Convert.FromBase64String(RsaPrivateKey), out _);
            return Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo());
        }
    }

    /// <summary>
    /// What happens to the user's session when an unattended connection ends; Undefined leaves it to
    /// the mode found at the app's start.
    /// </summary>
    public class UnattendedAccessDisconnectConfig
    {
        public UnattendedAccessDisconnect.Mode Mode { get; set; } = UnattendedAccessDisconnect.Mode.Undefined;
    }

    /// <summary>
    /// Passwords set for unattended access, kept as salted SHA-256 hashes.
    /// </summary>
    public class CustomPasswordsConfig
    {
        public List<CustomPassword> Items { get; set; } = new List<CustomPassword>();

        [JsonIgnore]
        public bool IsSet => Items.Count > 0;

        public bool Validate(string password) =>
            password != null && Items.Any(item => item.Hash == CustomPassword.HashOf(item.Salt, password));
    }

    public class CustomPassword
    {
        public string Salt { get; set; }
        public string Hash { get; set; }

        public static string HashOf(string salt, string password) =>
            Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(salt + password)));
    }

    public class PasswordConfig
    {
        public LoginAttemptsConfig LoginAttempts { get; set; } = new LoginAttemptsConfig();
    }

    /// <summary>
    /// Failed logins in a row; after MaxFailures of them logins are banned for BanMinutes.
    /// </summary>
    public class LoginAttemptsConfig
    {
        public const int MaxFailures = 5;
        public const int BanMinutes = 15;

        public int Failures { get; set; }
        public DateTime BannedUntil { get; set; }

        public void OnSuccess()
        {
            Failures = 0;
            BannedUntil = DateTime.MinValue;
        }

        public void OnFail(string context)
        {
            Failures++;
            Log.AppLog.Instance.Warn("RA_CONFIG", $"Login failed ({Failures}): {context}");
            if (Failures >= MaxFailures)
            {
                Failures = 0;
                BannedUntil = DateTime.UtcNow.AddMinutes(BanMinutes);
            }
        }

        public bool AreBanned() => DateTime.UtcNow < BannedUntil;
    }

    /// <summary>
    /// Two-factor login with a TOTP secret (Base32).
    /// </summary>
    public class TwoFaConfig
    {
        public bool Enabled { get; set; }
        public string SecretCode { get; set; }

        [JsonIgnore]
        public bool EnabledExt => Enabled && !string.IsNullOrEmpty(SecretCode);
    }
}
