// Stand-in for Cybevel.Core.Globalization.ICultureService of the maker's core library.
using System.Globalization;

namespace Cybevel.Core.Globalization
{
    /// <summary>
    /// The culture of the application; observers are told each time it is set.
    /// </summary>
    public interface ICultureService : IObservable<CultureInfo>
    {
        CultureInfo CurrentCulture { get; }

        /// <summary>
        /// Makes <paramref name="culture"/> the current and UI culture of the process and notifies the observers.
        /// </summary>
        void SetCulture(CultureInfo culture);
    }
}
