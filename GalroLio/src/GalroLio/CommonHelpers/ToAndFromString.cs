using System;
using Newtonsoft.Json;

namespace GalroLio.CommonHelpers
{
    /// <summary>
    /// Base of the objects that travel as text between the parts (local channels, relay): the text is
    /// the object's JSON.
    /// </summary>
    [Serializable]
    public class ToAndFromString<T> where T : class, new()
    {
        public override string ToString() => JsonConvert.SerializeObject(this);

        /// <summary>
        /// An empty or unreadable text gives defaultValue; with silent false an unreadable text throws.
        /// </summary>
        public static T FromString(string text, T defaultValue, bool silent)
        {
            if (string.IsNullOrEmpty(text)) return defaultValue;
            try
            {
                return JsonConvert.DeserializeObject<T>(text) ?? defaultValue;
            }
            catch (JsonException)
            {
                if (!silent) throw;
                return defaultValue;
            }
        }

        public static T FromString(string text) => FromString(text, null, true);

        public static T FromStringNoNull(string text, bool silent) => FromString(text, null, silent) ?? new T();
    }
}
