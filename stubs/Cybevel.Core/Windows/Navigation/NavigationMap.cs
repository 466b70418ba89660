// Stand-in for Cybevel.Core.Navigation.NavigationMap<TView> of the maker's core library.
using Cybevel.Core.ViewModel;

namespace Cybevel.Core.Navigation
{
    /// <summary>
    /// The view model to view pairs, in the order they were added; <see cref="NavigationService{TView}"/> looks them up.
    /// </summary>
    public class NavigationMap<TView> : INavigationMap<TView>
    {
        private readonly List<KeyValuePair<IViewModel, TView>> entries = new List<KeyValuePair<IViewModel, TView>>();

        public void Add(IViewModel viewModel, TView view)
        {
            entries.Add(new KeyValuePair<IViewModel, TView>(viewModel, view));
        }

        /// <summary>
        /// The first added view model of type <typeparamref name="TViewModel"/>.
        /// </summary>
        /// <exception cref="InvalidOperationException">None has been added.</exception>
        internal IViewModel Find<TViewModel>()
        {
            return entries.First(entry => entry.Key is TViewModel).Key;
        }

        /// <exception cref="InvalidOperationException">No view has been added for the view model.</exception>
        internal TView GetView(IViewModel viewModel)
        {
            return entries.First(entry => ReferenceEquals(entry.Key, viewModel)).Value;
        }
    }
}
