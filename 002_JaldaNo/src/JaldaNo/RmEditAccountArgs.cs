using System;

namespace JaldaNo
{
    /// <summary>
    /// Field names make up the serialized shape of the edit-account request, so renaming them
    /// changes that shape.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation]
    public class RmEditAccountArgs
    {
        /// <summary>Account credentials</summary>
        public RmEditAccountCredentials Credentials;
        /// <summary>Account edition</summary>
        public string Edition;
    }

    [Serializable]
    [System.Reflection.Obfuscation]
    public class RmEditAccountCredentials
    {
        /// <summary>Endpoint account login</summary>
        public string Login;
        /// <summary>Endpoint account password</summary>
        public string Pass;
    }
}
