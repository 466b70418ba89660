// Stand-in for Cybevel.Core.Proxy.CallTrace<T> of the maker's core library.
using System.Text.Json.Serialization;

namespace Cybevel.Core.Proxy
{
    /// <summary>
    /// An ordered queue of recorded calls, filled by the recording interceptors and emptied, in the same order,
    /// by the playback interceptors. Saved as JSON in the form <c>{ "Calls": [ … ] }</c>.
    /// </summary>
    /// <typeparam name="T"><see cref="CallRecord"/> or <see cref="CallArgumentsRecord"/>.</typeparam>
    public class CallTrace<T>
        where T : class
    {
        private readonly object sync = new object();

        /// <summary>
        /// Completed, and replaced, whenever a call is dequeued, so that playback waiting for its own call to
        /// reach the head of the queue looks again.
        /// </summary>
        private TaskCompletionSource headChanged = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Raised after every dequeue, by playback and by <see cref="Dequeue"/> alike, with the dequeued call.
        /// </summary>
        public event EventHandler<T>? CallDequeued;

        [JsonIgnore]
        public int Count
        {
            get
            {
                lock (sync)
                {
                    return Calls.Count;
                }
            }
        }

        [JsonInclude]
        private Queue<T> Calls { get; set; } = new Queue<T>();

        /// <summary>
        /// The call at the head of the queue, left in place.
        /// </summary>
        /// <exception cref="InvalidOperationException">The trace is empty.</exception>
        public T Peek()
        {
            lock (sync)
            {
                return Calls.Peek();
            }
        }

        /// <summary>
        /// Removes the call at the head of the queue and raises <see cref="CallDequeued"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">The trace is empty.</exception>
        public T Dequeue()
        {
            TryDequeue(call => true, out T? call, out _);
            return call!;
        }

        /// <summary>
        /// Detaches every <see cref="CallDequeued"/> handler.
        /// </summary>
        public void ClearEventHandlers()
        {
            CallDequeued = null;
        }

        internal void Enqueue(T call)
        {
            lock (sync)
            {
                Calls.Enqueue(call);
            }
        }

        /// <summary>
        /// Waits until the head of the queue is a call <paramref name="isNext"/> accepts, then dequeues it.
        /// Other calls at the head are left for their own consumers (other proxies, or the playback user).
        /// </summary>
        /// <exception cref="InvalidOperationException">The trace has no calls left.</exception>
        internal T DequeueNext(Func<T, bool> isNext)
        {
            T? call;
            Task headChangedTask;
            while (!TryDequeue(isNext, out call, out headChangedTask))
            {
                headChangedTask.Wait();
            }

            return call!;
        }

        /// <inheritdoc cref="DequeueNext"/>
        internal async Task<T> DequeueNextAsync(Func<T, bool> isNext)
        {
            T? call;
            Task headChangedTask;
            while (!TryDequeue(isNext, out call, out headChangedTask))
            {
                await headChangedTask;
            }

            return call!;
        }

        private bool TryDequeue(Func<T, bool> isNext, out T? call, out Task headChangedTask)
        {
            TaskCompletionSource changed;
            lock (sync)
            {
                if (Calls.Count == 0)
                {
                    throw new InvalidOperationException("The call trace has no calls left.");
                }

                headChangedTask = headChanged.Task;
                if (!isNext(Calls.Peek()))
                {
                    call = null;
                    return false;
                }

                call = Calls.Dequeue();
                changed = headChanged;
                headChanged = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            }

            changed.SetResult();
            CallDequeued?.Invoke(this, call);
            return true;
        }
    }
}
