// Stand-in for Cybevel.Core.Localization.ICatalogProvider of the maker's core library.
using NGettext;

namespace Cybevel.Core.Localization
{
    /// <summary>
    /// Gives the translation catalog of the current culture; observers get the new catalog when the culture changes.
    /// </summary>
    public interface ICatalogProvider : IObservable<ICatalog>
    {
        ICatalog CurrentCatalog { get; }
    }
}
