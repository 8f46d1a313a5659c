/*
 * Start registers a callback that receives sourceIsBackupExt; IsStarted and Stop manage the
 * watcher.
 */
namespace GalroLio.CorpServices
{
	public delegate void OnHidWatcherEvent(bool sourceIsBackupExt);

	public interface IHidWatcher
	{
		bool IsStarted { get; }

		void Start(OnHidWatcherEvent onWatcherEvent);
		void Stop();
	}
}
