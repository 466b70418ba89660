// Stand-in for Cybevel.Core.Presentation.IPresenter<TView> of the maker's core library.
namespace Cybevel.Core.Presentation
{
    /// <summary>
    /// A presenter region: shows one view at a time.
    /// </summary>
    public interface IPresenter<TView>
    {
        TView CurrentContent { get; }

        void Present(TView content);

        /// <summary>
        /// Returns to <paramref name="previousContent"/>, the view shown before the current one.
        /// </summary>
        void GoBack(TView previousContent);
    }
}
