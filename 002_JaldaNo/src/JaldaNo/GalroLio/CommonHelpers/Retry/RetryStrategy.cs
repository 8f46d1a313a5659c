using System;
using System.Threading;
using System.Threading.Tasks;

namespace GalroLio.CommonHelpers.Retry
{
    /// <summary>
    /// When to retry: the first retry after FirstDelay, the next ones IntervalMs apart (doubling each
    /// time when Increasing), at most MaxRetries times (0: without limit).
    /// </summary>
    public class RetryStrategy
    {
        public int MaxRetries { get; }
        public TimeSpan FirstDelay { get; }
        public int IntervalMs { get; }
        public bool Increasing { get; }

        public RetryStrategy(int maxRetries, TimeSpan firstDelay, int intervalMs, bool increasing)
        {
            MaxRetries = maxRetries;
            FirstDelay = firstDelay;
            IntervalMs = intervalMs;
            Increasing = increasing;
        }

        public bool Matches(RetryStrategy other) =>
            other != null && MaxRetries == other.MaxRetries && FirstDelay == other.FirstDelay &&
            IntervalMs == other.IntervalMs && Increasing == other.Increasing;
    }

    public class RetryEventArgs
    {
        public int Attempt { get; }
        public TimeSpan Interval { get; }

        public RetryEventArgs(int attempt, TimeSpan interval)
        {
            Attempt = attempt;
            Interval = interval;
        }

        public string FormatInterval() =>
            Interval.TotalHours >= 1 ? $"{Interval.TotalHours:0.#}h" : Interval.TotalMinutes >= 1 ? $"{Interval.TotalMinutes:0.#}m" : $"{Interval.TotalSeconds:0.#}s";
    }

    /// <summary>
    /// Waits out the retries of one operation by its strategy.
    /// </summary>
    public class RetryController
    {
        private int _retries;

        public RetryStrategy Strategy { get; }

        public event Action<RetryEventArgs> OnBeforeRetry;

        public RetryController(RetryStrategy strategy)
        {
            Strategy = strategy;
        }

        /// <summary>
        /// Waits before the next retry; false when the retries are used up or the wait was cancelled.
        /// </summary>
        public async Task<bool> RetryDelayAsync(CancellationToken cancellationToken)
        {
            if (Strategy.MaxRetries > 0 && _retries >= Strategy.MaxRetries) return false;
            var interval = _retries == 0 && Strategy.FirstDelay > TimeSpan.Zero
                               ? Strategy.FirstDelay
                               : TimeSpan.FromMilliseconds(Strategy.Increasing ? Strategy.IntervalMs * Math.Pow(2, Math.Min(_retries, 16)) : Strategy.IntervalMs);
            _retries++;
            OnBeforeRetry?.Invoke(new RetryEventArgs(_retries, interval));
            try
            {
                await Task.Delay(interval, cancellationToken);
                return true;
            }
            catch (TaskCanceledException)
            {
                return false;
            }
        }
    }
}
