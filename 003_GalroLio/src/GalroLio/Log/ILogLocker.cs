/*
 * Guard LogBase takes around each file write; false means skip.
 */
namespace GalroLio.Log
{
	public interface ILogLocker
	{
		bool EnterLock();
		void ExitLock();
	}
}
