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
    }
}
