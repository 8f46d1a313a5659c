using System;
using OtpNet;

namespace GalroLio.Common
{
    /// <summary>
    /// Checks a 6-digit TOTP code (RFC 6238, 30 s steps, one step of drift either way) against the
    /// secret that the 2FA settings hold (Base32), else an unused backup code, which is then kept as used.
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
                if (totp.VerifyTotp(code ?? string.Empty, out _, new VerificationWindow(1, 1)))
                    return true;
                var backupCode = RaConfig.Instance.ServerConfig.TwoFa.AlternativeCodes.Codes.FirstOrDefault(c => !c.IsUsed && c.Code == code);
                if (backupCode == null)
                    return false;
                backupCode.IsUsed = true;
                RaConfig.Instance.Save();
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
        }
    }
}
