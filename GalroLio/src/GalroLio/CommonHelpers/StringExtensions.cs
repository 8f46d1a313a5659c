using System.Globalization;

namespace GalroLio.CommonHelpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// "file not found" as "File not found", for messages that start a sentence.
        /// </summary>
        public static string UCaseFirstLetter(this string text) =>
            string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0], CultureInfo.CurrentCulture) + text.Substring(1);

        /// <summary>
        /// A flag handed over as an object (a command parameter, a dialog result): a bool, or text
        /// that parses as one; anything else gives defaultValue.
        /// </summary>
        public static bool FromObject(this object value, bool defaultValue = false) => value switch
        {
            bool flag => flag,
            string text when bool.TryParse(text, out var parsed) => parsed,
            _ => defaultValue
        };

        /// <summary>
        /// 1536 bytes as "1.5 KB" (the feedback report's form, CorpServices.Utils.FormatBytes).
        /// </summary>
        public static string FormatDataSize(this ulong bytes) => GalroLio.CorpServices.Utils.FormatBytes(bytes);
    }
}
