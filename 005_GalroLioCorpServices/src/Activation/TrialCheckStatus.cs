/*
 * Trial check outcomes as single states, not combinable flags, with OK as zero.
 */
using System.Reflection;

namespace GalroLio.CorpServices.Activation
{
    [Obfuscation]
    public enum TrialCheckStatus
    {
        OK = 0, 
        Expired = 1, 
        Failed = 2, 
        HIDError = 3,
		NotExists = 4
	}
}
