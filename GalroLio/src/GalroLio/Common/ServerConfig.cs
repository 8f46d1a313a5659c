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
    /// The rest of the class, the members the app's options read, is in RaServerConfig.cs.
    /// </summary>
    public partial class RaServerConfig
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
        /// The public key (SubjectPublicKeyInfo, Base64) of the key in use, the one that the settings
        /// keep and RaRsaEncryptions decrypts with; newKey makes a new key pair in its place (the
        /// caller saves the settings).
        /// </summary>
        public string GetRsaPublicKeyBase64(bool newKey)
        {
            if (!newKey)
                return RaRsaEncryptions.Instance.PublicKeyBase64();
            using var rsa = RSA.Create(2048);
            RsaPrivateKey = Convert.ToBase64String(rsa.ExportRSAPrivateKey());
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
    /// Passwords set for unattended access. The options page keeps one (GetFirst) and shows it;
    /// IsSet, which the service checks, is recalculated when the list or Enabled changes.
    /// </summary>
    public class CustomPasswordsConfig
    {
        public bool Enabled { get; set; }
        public bool ActsAsPin { get; set; }
        public List<RaCustomPassword> Items { get; set; } = new List<RaCustomPassword>();
        public bool IsSet { get; set; }

        [JsonIgnore]
        public int Count => Items.Count;

        public RaCustomPassword GetFirst() => Items.FirstOrDefault();

        public void Add(RaCustomPassword password) => Items.Add(password);

        public void RemoveAll() => Items.Clear();

        public void RecalcIsSet() => IsSet = Enabled && Items.Any(item => !string.IsNullOrEmpty(item.Password));

        public bool Validate(string password) =>
            !string.IsNullOrEmpty(password) && Items.Any(item => item.Password == password);
    }

    /// <summary>
    /// The session PIN: its length and how long it lives; and the failed logins.
    /// </summary>
    public class PasswordConfig
    {
        public int Length { get; set; } = 6;
        public int Lifetime { get; set; } = 1;
        public TimeUnits.TimeUnitsEnum LifetimeUnits { get; set; } = TimeUnits.TimeUnitsEnum.Days;
        public LoginAttemptsConfig LoginAttempts { get; set; } = new LoginAttemptsConfig();

        public System.Collections.ObjectModel.ObservableCollection<int> ValidLengths() =>
            new System.Collections.ObjectModel.ObservableCollection<int>(Enumerable.Range(RaPinCode.MinLength, RaPinCode.MaxLength - RaPinCode.MinLength + 1));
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

        public void Reset() => OnSuccess();

        public string GetUnlockTimeFormatted() => BannedUntil.ToLocalTime().ToString("g");

        // The settings are read anew when another process saves them, which replaces this object:
        // the subscribers and the tracking stay with the class.
        private static EventHandler _onUpdate;
        private static System.Threading.Timer _tracking;
        private static bool _lastBanned;

        /// <summary>
        /// Raised while tracking runs, when logins become banned or the ban ends.
        /// </summary>
        public event EventHandler OnUpdateEventHandler
        {
            add => _onUpdate += value;
            remove => _onUpdate -= value;
        }

        public void StartUnlockTracking()
        {
            lock (typeof(LoginAttemptsConfig))
            {
                _lastBanned = AreBanned();
                _tracking ??= new System.Threading.Timer(_ => CheckBan(), null, 1000, 1000);
            }
        }

        public void StopUnlockTracking()
        {
            lock (typeof(LoginAttemptsConfig))
            {
                _tracking?.Dispose();
                _tracking = null;
            }
        }

        private static void CheckBan()
        {
            var banned = RaConfig.Instance.ServerConfig.Password.LoginAttempts.AreBanned();
            if (banned == _lastBanned)
                return;
            _lastBanned = banned;
            _onUpdate?.Invoke(RaConfig.Instance.ServerConfig.Password.LoginAttempts, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Two-factor login with a TOTP secret (Base32), and the backup codes.
    /// </summary>
    public class TwoFaConfig
    {
        public bool Enabled { get; set; }
        public string SecretCode { get; set; }
        public TwoFactorAuthAlternativeCodes AlternativeCodes { get; set; } = new TwoFactorAuthAlternativeCodes();

        public RaTwoFactorAuthParameters GetParameters() => new RaTwoFactorAuthParameters { SecretCode = SecretCode };

        /// <summary>
        /// Keeps the secret that the setup dialog made (and showed as a QR code).
        /// </summary>
        public void AcceptParameters(RaTwoFactorAuthParameters parameters)
        {
            SecretCode = parameters.SecretCode;
        }

        [JsonIgnore]
        public bool EnabledExt => Enabled && !string.IsNullOrEmpty(SecretCode);
    }
}
