using System.Collections.Concurrent;
using System.Threading;

namespace GalroLio.Sd;

/// <summary>
/// Elements enqueued from any thread are handed to ProcessElement one at a time, in order, on the
/// queue's own thread; Stop ends it after the element in hand. A bound above 0 drops new elements
/// while the queue is full; 0 means no bound.
/// </summary>
public abstract class ActiveQueueProcessor<T> {
	private readonly BlockingCollection<T> _queue = new();
	private readonly int _maxCount;
	private readonly Thread _thread;

	protected ActiveQueueProcessor(int maxCount) {
		_maxCount = maxCount;
		_thread = new Thread(Run) { IsBackground = true, Name = GetType().Name };
		_thread.Start();
	}

	public void Enqueue(T element) {
		if (_maxCount > 0 && _queue.Count >= _maxCount) {
			return;
		}
		try {
			_queue.Add(element);
		} catch (System.InvalidOperationException) {
			// stopped
		}
	}

	protected abstract void ProcessElement(T element);

	public void Stop() {
		_queue.CompleteAdding();
	}

	private void Run() {
		foreach (var element in _queue.GetConsumingEnumerable()) {
			try {
				ProcessElement(element);
			} catch (System.Exception e) {
				Logger.Error(GetType().Name + ".ProcessElement", e);
			}
		}
	}
}
