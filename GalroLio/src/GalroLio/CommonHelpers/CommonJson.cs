using System;
using Newtonsoft.Json;

namespace GalroLio.CommonHelpers
{
    public static class CommonJson<T>
    {
        /// <summary>
        /// With catchErrors, text that doesn't parse gives default(T) instead of an exception.
        /// </summary>
        public static T Deserialize(string json, JsonSerializerSettings settings, bool catchErrors)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (Exception) when (catchErrors)
            {
                return default;
            }
        }
    }
}
