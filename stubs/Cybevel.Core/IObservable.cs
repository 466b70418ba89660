// Stand-in for Cybevel.Core.IObservable<T> of the maker's core library: an observable with strong and weak subscriptions.
namespace Cybevel.Core
{
    /// <summary>
    /// Pushes changed values to its observers (not <see cref="System.IObservable{T}"/>).
    /// </summary>
    public interface IObservable<out T>
    {
        void Subscribe(IObserver<T> observer);

        void Unsubscribe(IObserver<T> observer);

        /// <summary>
        /// Subscribes without keeping the observer alive; it is dropped once it has been collected.
        /// </summary>
        void WeakSubscribe(IObserver<T> observer);
    }
}
