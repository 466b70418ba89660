// Stand-in for the ThrowExceptionIfDisposed extension of the maker's core library (Cybevel.Core.Extensions).
namespace Cybevel.Core.Extensions
{
    /// <summary>
    /// Guard clauses for disposable objects.
    /// </summary>
    public static class DisposableExtensions
    {
        /// <summary>
        /// Throws <see cref="ObjectDisposedException"/> naming the object's type when <paramref name="disposed"/> is set.
        /// </summary>
        public static void ThrowExceptionIfDisposed(this IDisposable obj, bool disposed)
        {
            ObjectDisposedException.ThrowIf(disposed, obj);
        }
    }
}
