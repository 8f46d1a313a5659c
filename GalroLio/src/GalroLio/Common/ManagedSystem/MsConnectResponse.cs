namespace GalroLio.Common.ManagedSystem
{
    /// <summary>
    /// The answer to a connect (sign-in) of this machine to a managed-system account.
    /// </summary>
    public class MsConnectResponse
    {
        public enum MsAccountType
        {
            Personal,
            Business
        }
    }
}
