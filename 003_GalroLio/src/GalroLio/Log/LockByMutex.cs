/*
 * Cross-process lock built on a named global mutex, created on first use. EnterLock waits up to
 * 1000 ms and returns false on timeout or when no mutex could be created. In those cases LogBase
 * keeps its lines for the next attempt.
 */
using System;
using System.Threading;

namespace GalroLio.Log
{
	public class LockByMutex : ILogLocker
	{
		private readonly string _mutexName;
		private Mutex _mutex;

		public LockByMutex(string mutexName)
		{
			_mutexName = Base.BaseOsObjects.GlobalObjectName(mutexName);
		}

		public bool EnterLock()
		{
			try
			{
				if (_mutex == null)
				{
					CreateMutex();
				}
				if (_mutex == null)
				{
					return false;
				}
				return _mutex.WaitOne(1000);
			}
			catch (AbandonedMutexException)
			{
				// An abandoned mutex is still acquired by this thread, so the write goes ahead.
				Console.WriteLine($"Abandoned mutex");
				return true;
			}
			catch (Exception ex)
			{
				// Other failures also report true, so the write proceeds and ExitLock's own catch
				// absorbs any release error.
				Console.WriteLine(ex.Message);
				return true;
			}
		}

		public void ExitLock()
		{
			try
			{
				_mutex?.ReleaseMutex();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}

		private void CreateMutex()
		{
			try
			{
				_mutex = Base.BaseOsObjects.Sync.CreateGlobalMutex(false, _mutexName, out _);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
			}
		}
	}
}
