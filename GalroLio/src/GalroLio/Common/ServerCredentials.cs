using System;

namespace GalroLio.Common
{
    /// <summary>
    /// A server's id and the password a client logs in with.
    /// </summary>
    [Serializable]
    public class ServerCredentials
    {
        public string Id;
        public string Password;

        public void Copy(ServerCredentials target)
        {
            target.Id = Id;
            target.Password = Password;
        }
    }
}
