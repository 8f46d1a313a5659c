using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using GalroLio.Server;
using GalroLio.Common;

namespace JaldaNo
{
    [System.Reflection.Obfuscation(Feature = "all")]
    public class MbsAccessResponse
    {
        /// <see cref="MbsAccessErrorCodes" />
        public MbsAccessErrorCodes ErrorCode;

        /// <summary>Returns the serialized representation of the access response.</summary>
        /// <returns>Serialized MbsAccessResponse.</returns>
        public string Serialize()
        {
            // ErrorCode is written as its integer value, not its name, so readers must map numbers
            // back to the enum.
            var jObject = new JObject(new JProperty("ShellCommand", ShellCommand), new JProperty("ErrorCode", (int) ErrorCode), new JProperty("ErrorDetails", ErrorDetails));
            return JsonConvert.SerializeObject(jObject);
        }

        /// <summary>
        /// Strings default to empty so the serialized JSON carries empty strings rather than nulls.
        /// </summary>
        public string ShellCommand = String.Empty;

        /// <summary>Get or sets error details in case of runtime error occurs</summary>
        public string ErrorDetails = String.Empty;
    }
}
