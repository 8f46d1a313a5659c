/*
 * License keys, user identity, the free-version choice and the trial code are settable values
 * here, and Save is the only method for storing them.
 */
namespace GalroLio.CorpServices.Activation
{
    public interface ILicenseSettings
    {
        string ActivateKey { get; set; }
        string UserEmail { get; set; }
        string UserName { get; set; }
        string RegisterKey { get; set; }
        bool ContinueWithFree { get; set; }
        string TrialActivationCode { get; set; }

        void Save();
    }
}
