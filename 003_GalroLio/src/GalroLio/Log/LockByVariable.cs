/*
 * Flag lock for one process: EnterLock fails instead of waiting while a write is marked in
 * progress, so LogBase carries its lines to the next tick.
 */
using System.Collections.Concurrent;

namespace GalroLio.Log
{
	/// <summary>
	/// 通过变量的方式互斥，并不能没有保证没有跨进程日志冲突，仅当日志被进程内的2个写线程写时避免文件锁定
	/// 注意：AppLog已被设计为只被一个线程写。
	/// </summary>
	public class LockByVariable : ILogLocker
	{
		private volatile bool _writeInProgress = false;

		public bool EnterLock()
		{
			if (_writeInProgress)
			{
				return false;
			}
			else
			{
				_writeInProgress = true;
				return true;
			}
		}

		public void ExitLock()
		{
			_writeInProgress = false;
		}
	}
}
