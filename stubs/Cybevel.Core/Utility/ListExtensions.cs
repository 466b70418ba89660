// Stand-in for the IReadOnlyList<T>.IndexOf extension of the maker's core library (Cybevel.Core.Utility).
namespace Cybevel.Core.Utility
{
    /// <summary>
    /// Extensions of read-only lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// The index of the first element equal to <paramref name="item"/> (default equality), or -1 when there is none.
        /// </summary>
        public static int IndexOf<T>(this IReadOnlyList<T> list, T item)
        {
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < list.Count; i++)
            {
                if (comparer.Equals(list[i], item))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
