using System;
using Newtonsoft.Json.Linq;

namespace GalroLio.Common
{
    public enum SioErrorCode
    {
        UNKNOWN,
        NODE_NOT_FOUND
    }

    /// <summary>
    /// A refusal in a relay answer: {"result": false, "error": {"code": "...", "message": "..."}}.
    /// </summary>
    public static class SioError
    {
        public static (SioErrorCode, string) Parse(JObject answer, string defaultMessage)
        {
            var error = answer?["error"] as JObject;
            var code = Enum.TryParse((string)error?["code"], out SioErrorCode parsed) ? parsed : SioErrorCode.UNKNOWN;
            var message = (string)error?["message"];
            return (code, string.IsNullOrEmpty(message) ? defaultMessage : message);
        }
    }
}
