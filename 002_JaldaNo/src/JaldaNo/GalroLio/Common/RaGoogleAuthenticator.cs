using System;
using OtpNet;

namespace GalroLio.Common
{
    /// <summary>
    /// Checks a 6-digit TOTP code (RFC 6238, 30 s steps, one step of drift either way) against the
    /// secret that the 2FA settings hold (Base32).
    /// </summary>
    public static class RaGoogleAuthenticator
    {
        public static bool Validate(string code, out string error)
        {
            error = null;
            var secret = RaConfig.Instance.ServerConfig.TwoFa.SecretCode;
            if (string.IsNullOrEmpty(secret))
            {
                error = "2FA secret is not set";
                return false;
            }
            try
            {
                var totp = new Totp(Base32Encoding.ToBytes(secret));
                return totp.VerifyTotp(code ?? string.Empty, out _, new VerificationWindow(1, 1));
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
    }
}
