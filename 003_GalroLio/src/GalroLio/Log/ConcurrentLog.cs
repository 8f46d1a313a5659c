/*
 * LogBase whose file writes are serialized across processes by a named mutex.
 */
using System.Collections.Concurrent;

namespace GalroLio.Log
{
	public class ConcurrentLog : LogBase
	{
		public ConcurrentLog(string fileFullName, string mutexName, OnFileCreateDelegate onFileCreate)
			: base(fileFullName, new LockByMutex(mutexName), onFileCreate)
		{

		}

	}
}
