/*
 * Declares the handler contract for account updates with a completion callback, config updates,
 * identifier regeneration with an out result string, and client registration.
 */
using GalroLio.Common;
using System.Threading.Tasks;

namespace JaldaNo
{
    public delegate void OnUpdateAccountCompleted(bool result, string error);

    public interface ISioMbsEventsHandler
	{
        Task UpdateAccountAsync(string userName, string password, OnUpdateAccountCompleted onUpdateAccountCompleted, bool retriesEnabled);

        Task UpdateConfigAsync();

		bool RegenerateHid(out string resultString);

        void OnClientRegistered();
	}
}
