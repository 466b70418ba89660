// Stand-in for Cybevel.Core.Threading.ResettableCancellationTokenSource of the maker's core library.
namespace Cybevel.Core.Threading
{
    /// <summary>
    /// A cancellation source that can be armed again after it has been cancelled. Cancel and Reset may be
    /// called from different threads.
    /// </summary>
    public class ResettableCancellationTokenSource
    {
        private readonly object sync = new object();
        private CancellationTokenSource source = new CancellationTokenSource();

        /// <summary>
        /// The token of the current source: the one a later <see cref="Reset"/> replaces if it has been cancelled.
        /// </summary>
        public CancellationToken Token
        {
            get
            {
                lock (sync)
                {
                    return source.Token;
                }
            }
        }

        /// <summary>
        /// Cancels the current token. The token's callbacks run on the calling thread, outside the lock.
        /// </summary>
        public void Cancel()
        {
            CancellationTokenSource current;
            lock (sync)
            {
                current = source;
            }

            current.Cancel();
        }

        /// <summary>
        /// Replaces a cancelled source with a fresh one; does nothing while the current token is not cancelled.
        /// </summary>
        public void Reset()
        {
            lock (sync)
            {
                if (source.IsCancellationRequested)
                {
                    // The old source is not disposed: a Cancel on another thread may still be using it.
                    source = new CancellationTokenSource();
                }
            }
        }
    }
}
