// Stand-in for Cybevel.Core.Presentation.INavigationPage of the maker's core library.
namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// A view that navigation tells when it is shown and when it is left (each shown is followed by one left).
    /// </summary>
    public interface INavigationPage
    {
        void HandleNavigatingTo();

        void HandleNavigatingFrom();
    }
}
