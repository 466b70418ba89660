// Stand-in for Cybevel.Core.Presentation.IPresenterMap<TView> of the maker's core library.
namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// Names the presenter regions.
    /// </summary>
    public interface IPresenterMap<TView>
    {
        void Add(IPresenter<TView> presenter, string tag);
    }
}
