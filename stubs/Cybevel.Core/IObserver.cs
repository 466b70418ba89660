// Stand-in for Cybevel.Core.IObserver<T> of the maker's core library: the observer side of its observable pattern.
namespace Cybevel.Core
{
    /// <summary>
    /// Receives the values an <see cref="IObservable{T}"/> pushes (not <see cref="System.IObserver{T}"/>).
    /// </summary>
    public interface IObserver<in T>
    {
        void Update(T value);
    }
}
