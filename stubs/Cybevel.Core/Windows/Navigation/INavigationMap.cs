// Stand-in for Cybevel.Core.Navigation.INavigationMap<TView> of the maker's core library.
using Cybevel.Core.ViewModel;

namespace Cybevel.Core.Navigation
{
    /// <summary>
    /// Pairs each view model with the view that shows it.
    /// </summary>
    public interface INavigationMap<TView>
    {
        void Add(IViewModel viewModel, TView view);
    }
}
