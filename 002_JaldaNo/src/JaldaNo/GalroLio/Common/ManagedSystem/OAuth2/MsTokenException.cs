using System;
using System.Net;

namespace GalroLio.Common.ManagedSystem.OAuth2
{
    /// <summary>
    /// A token request that failed; StateAuthLost when the server refused the grant itself
    /// (invalid_grant), so that only a new sign-in helps.
    /// </summary>
    public class MsTokenException : Exception
    {
        public bool StateAuthLost { get; }
        public HttpStatusCode? HttpStatusCode { get; }

        public MsTokenException(string message, bool stateAuthLost, HttpStatusCode? httpStatusCode = null) : base(message)
        {
            StateAuthLost = stateAuthLost;
            HttpStatusCode = httpStatusCode;
        }

        public string ToLogString() => $"token request failed ({(HttpStatusCode == null ? "no answer" : ((int)HttpStatusCode).ToString())}{(StateAuthLost ? ", authorization lost" : string.Empty)}): {Message}";
    }
}
