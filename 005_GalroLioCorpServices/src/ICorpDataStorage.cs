/*
 * Reads and saves the provider id, the HID with its timestamp, the session id, and a per-owner
 * backup HID and credential pair; most save methods return bool, but SaveBackupHidExt returns
 * nothing.
 */
using System;

namespace GalroLio.CorpServices
{
	public interface ICorpDataStorage
	{
		string GetProviderId();

		bool SaveProviderId(string providerId);

		string GetHid();

		long GetHidTimeStamp();
		bool SaveHid(string hid);

		string GetSessionId();
		bool SaveSessionId(string sessionId);


		string GetBackupProviderIdExt();

		string GetBackupHidExt(string ownerId);
		void SaveBackupHidExt(string ownerId, string hid, bool overwrite);

		Tuple<string, string> GetBackupCredentials(string ownerId);
		bool SaveBackupCredentials(string ownerId, Tuple<string, string> creds);
	}
}
