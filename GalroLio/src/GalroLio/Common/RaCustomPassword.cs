using System.Security.Cryptography;

namespace GalroLio.Common
{
    /// <summary>
    /// A password for unattended access (CustomPasswordsConfig keeps them).
    /// </summary>
    public class RaCustomPassword
    {
        public const int GeneratedLength = 10;

        // Letters and digits that can't be taken for one another when read.
        private const string Alphabet = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        public string Password { get; set; }

        public static RaCustomPassword GenerateNew() =>
            new RaCustomPassword { Password = RandomNumberGenerator.GetString(Alphabet, GeneratedLength) };
    }

    /// <summary>
    /// The session PIN shown in the main window.
    /// </summary>
    public static class RaPinCode
    {
        public const int MinLength = 4;
        public const int MaxLength = 10;

        /// <summary>
        /// In groups of three from the left, for reading aloud: "123 456".
        /// </summary>
        public static string Format(string pin)
        {
            if (string.IsNullOrEmpty(pin))
                return pin;
            var text = new System.Text.StringBuilder();
            for (var i = 0; i < pin.Length; i++)
            {
                if (i > 0 && i % 3 == 0)
                    text.Append(' ');
                text.Append(pin[i]);
            }
            return text.ToString();
        }
    }
}
