// Stand-in for Cybevel.Core.ObservableDelegate<T> of the maker's core library.
namespace Cybevel.Core
{
    /// <summary>
    /// The observer bookkeeping an <see cref="IObservable{T}"/> implementation can hand its work to:
    /// a new observer is told the current value at once, later values reach every live observer.
    /// </summary>
    public class ObservableDelegate<T>
    {
        private readonly ObserverList<T> observers = new ObserverList<T>();

        /// <summary>
        /// Keeps <paramref name="observer"/> alive and calls it with <paramref name="currentValue"/>.
        /// </summary>
        public void Subscribe(IObserver<T> observer, T currentValue)
        {
            observers.Add(observer, weak: false);
            observer.Update(currentValue);
        }

        public void Unsubscribe(IObserver<T> observer) => observers.Remove(observer);

        /// <summary>
        /// Holds <paramref name="observer"/> weakly and calls it with <paramref name="currentValue"/>.
        /// </summary>
        public void WeakSubscribe(IObserver<T> observer, T currentValue)
        {
            observers.Add(observer, weak: true);
            observer.Update(currentValue);
        }

        public void NotifyObservers(T value) => observers.Notify(value);
    }
}
