// Stand-in for Cybevel.Core.Navigation.INavigationService of the maker's core library.
using Cybevel.Core.ViewModel;

namespace Cybevel.Core.Navigation
{
    /// <summary>
    /// Shows the view of a view model in a named presenter region and goes back through each region's history.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Shows the mapped view model of type <typeparamref name="TViewModel"/> in region <paramref name="tag"/>.
        /// </summary>
        Task NavigateToAsync<TViewModel>(string tag = "default") where TViewModel : IViewModel;

        Task NavigateToAsync(IViewModel viewModel, string tag = "default");

        /// <summary>
        /// Shows the previous view of region <paramref name="tag"/> again; does nothing when there is none.
        /// </summary>
        Task GoBackAsync(string tag = "default");

        bool CanGoBack(string tag = "default");
    }
}
