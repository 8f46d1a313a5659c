using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using OtpNet;
using QRCoder;

namespace GalroLio.Common
{
    /// <summary>
    /// What an authenticator app is set up with: the TOTP secret (Base32) and the account it is shown
    /// under.
    /// </summary>
    public class RaTwoFactorAuthParameters
    {
        public const int SecretLength = 20;

        public string SecretCode { get; set; }

        public string Issuer => RaConfigStatic.ProductDisplayName;

        public string AccountName => RaConfig.Instance.GetComputerName();

        public void Copy(RaTwoFactorAuthParameters target)
        {
            target.SecretCode = SecretCode;
        }

        /// <summary>
        /// A setup (or a reset) gives the authenticator a new secret; it is kept only once accepted.
        /// </summary>
        public void PrepareForSetup()
        {
            SecretCode = Base32Encoding.ToString(KeyGeneration.GenerateRandomKey(SecretLength));
        }
    }

    /// <summary>
    /// The QR code and the manual setup code for an authenticator app (RFC 6238 TOTP, 30 s steps,
    /// 6 digits, as RaGoogleAuthenticator checks them).
    /// </summary>
    public class GoogleAuthenticator
    {
        private readonly RaTwoFactorAuthParameters _parameters;
        private string _lastError;

        public GoogleAuthenticator(RaTwoFactorAuthParameters parameters)
        {
            _parameters = parameters;
        }

        public string GetLastError() => _lastError;

        public string GetSetupUri() =>
            $"otpauth://totp/{Uri.EscapeDataString(_parameters.Issuer)}:{Uri.EscapeDataString(_parameters.AccountName)}" +
            $"?secret={_parameters.SecretCode}&issuer={Uri.EscapeDataString(_parameters.Issuer)}&digits=6&period=30";

        /// <summary>
        /// The PNG of the setup URI's QR code; null, with GetLastError set, when there is no secret
        /// or the code can't be made. The manual code is the secret in groups of four.
        /// </summary>
        public byte[] GenerateQrCode(out string manualCode)
        {
            manualCode = null;
            try
            {
                if (string.IsNullOrEmpty(_parameters.SecretCode))
                    throw new InvalidOperationException("The 2FA secret is not set");
                manualCode = string.Join(" ", _parameters.SecretCode.Chunk(4).Select(chunk => new string(chunk)));
                using var generator = new QRCodeGenerator();
                using var data = generator.CreateQrCode(GetSetupUri(), QRCodeGenerator.ECCLevel.M);
                return new PngByteQRCode(data).GetGraphic(5);
            }
            catch (Exception e)
            {
                _lastError = e.Message;
                return null;
            }
        }
    }

    /// <summary>
    /// A one-time backup code for when the authenticator is not at hand.
    /// </summary>
    public class TwoFactorAuthAlternativeCode
    {
        public string Code { get; set; }
        public bool IsUsed { get; set; }

        public override string ToString() => IsUsed ? $"{Code} (used)" : Code;
    }

    public class TwoFactorAuthAlternativeCodes
    {
        public const int CodesCount = 10;
        public const int CodeLength = 8;

        public List<TwoFactorAuthAlternativeCode> Codes { get; set; } = new List<TwoFactorAuthAlternativeCode>();

        /// <summary>
        /// Raised when Generate replaced the codes.
        /// </summary>
        public event EventHandler DataChanged;

        [JsonIgnore]
        public bool ValidExists => Codes.Any(code => !code.IsUsed);

        /// <summary>
        /// A new set of codes; the old ones are no longer valid.
        /// </summary>
        public void Generate()
        {
            var codes = new List<TwoFactorAuthAlternativeCode>();
            while (codes.Count < CodesCount)
            {
                var code = RandomNumberGenerator.GetString("0123456789", CodeLength);
                if (codes.All(c => c.Code != code))
                    codes.Add(new TwoFactorAuthAlternativeCode { Code = code });
            }
            Codes = codes;
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString() => string.Join(Environment.NewLine, Codes);

        /// <summary>
        /// The codes still valid, one a line, under a heading that names the computer.
        /// </summary>
        public string ToClipboardString() =>
            $"{RaConfigStatic.ProductDisplayName} backup codes for {RaConfig.Instance.GetComputerName()}" + Environment.NewLine +
            string.Join(Environment.NewLine, Codes.Where(code => !code.IsUsed).Select(code => code.Code));
    }
}
