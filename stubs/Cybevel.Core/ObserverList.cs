// Helper of the Cybevel.Core stand-in: the observer bookkeeping behind its IObservable<T> implementations.
namespace Cybevel.Core
{
    /// <summary>
    /// A thread-safe list of strongly and weakly held observers. Observers are called outside the lock,
    /// so an observer may subscribe or unsubscribe while it is notified.
    /// </summary>
    internal class ObserverList<T>
    {
        private readonly object sync = new object();
        private readonly List<IObserver<T>> strongObservers = new List<IObserver<T>>();
        private readonly List<WeakReference<IObserver<T>>> weakObservers = new List<WeakReference<IObserver<T>>>();

        public void Add(IObserver<T> observer, bool weak)
        {
            lock (sync)
            {
                if (weak)
                {
                    weakObservers.Add(new WeakReference<IObserver<T>>(observer));
                }
                else
                {
                    strongObservers.Add(observer);
                }
            }
        }

        public void Remove(IObserver<T> observer)
        {
            lock (sync)
            {
                strongObservers.Remove(observer);
                weakObservers.RemoveAll(reference => !reference.TryGetTarget(out IObserver<T>? target) || ReferenceEquals(target, observer));
            }
        }

        /// <summary>
        /// Calls <see cref="IObserver{T}.Update"/> on every live observer and forgets the collected ones.
        /// </summary>
        public void Notify(T value)
        {
            List<IObserver<T>> observers;
            lock (sync)
            {
                weakObservers.RemoveAll(reference => !reference.TryGetTarget(out _));
                observers = new List<IObserver<T>>(strongObservers);
                foreach (WeakReference<IObserver<T>> reference in weakObservers)
                {
                    if (reference.TryGetTarget(out IObserver<T>? observer))
                    {
                        observers.Add(observer);
                    }
                }
            }

            foreach (IObserver<T> observer in observers)
            {
                observer.Update(value);
            }
        }
    }
}
