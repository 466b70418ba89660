// Stand-in for Cybevel.Core.Navigation.NavigationService<TView> of the maker's core library.
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.Messages;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;

namespace Cybevel.Core.Navigation
{
    /// <summary>
    /// Region navigation over the navigation and presenter maps. Each region keeps a history of the view models shown
    /// in it. A navigation tells the leaving view model and page (<see cref="INavigationPage"/>) first, makes the view
    /// model the data context of its view, has the region's presenter show the view, tells the new page and view model,
    /// and then sends a <see cref="NavigatedMessage"/>. Navigating to the view model already shown runs the same steps
    /// without adding a history entry.
    /// </summary>
    public class NavigationService<TView> : INavigationService
    {
        private readonly NavigationMap<TView> navigationMap;
        private readonly PresenterMap<TView> presenterMap;
        private readonly IMessenger messenger;
        private readonly Dictionary<string, List<IViewModel>> histories = new Dictionary<string, List<IViewModel>>();

        /// <param name="navigationMap">A <see cref="NavigationMap{TView}"/>.</param>
        /// <param name="presenterMap">A <see cref="PresenterMap{TView}"/>.</param>
        public NavigationService(INavigationMap<TView> navigationMap, IPresenterMap<TView> presenterMap, IMessenger messenger)
        {
            this.navigationMap = (NavigationMap<TView>)navigationMap;
            this.presenterMap = (PresenterMap<TView>)presenterMap;
            this.messenger = messenger;
        }

        public Task NavigateToAsync<TViewModel>(string tag = "default") where TViewModel : IViewModel
        {
            return NavigateToAsync(navigationMap.Find<TViewModel>(), tag);
        }

        public async Task NavigateToAsync(IViewModel viewModel, string tag = "default")
        {
            List<IViewModel> history = GetHistory(tag);
            TView view = navigationMap.GetView(viewModel);
            if (history.Count > 0)
            {
                await LeaveAsync(history[^1], isForwardNavigation: true);
                if (ReferenceEquals(history[^1], viewModel))
                {
                    history.RemoveAt(history.Count - 1);
                }
            }

            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
            }

            presenterMap.GetPresenter(tag).Present(view);
            history.Add(viewModel);
            await EnterAsync(viewModel, tag, isForwardNavigation: true);
        }

        public async Task GoBackAsync(string tag = "default")
        {
            if (!CanGoBack(tag))
            {
                return;
            }

            List<IViewModel> history = GetHistory(tag);
            await LeaveAsync(history[^1], isForwardNavigation: false);
            history.RemoveAt(history.Count - 1);
            IViewModel previous = history[^1];
            presenterMap.GetPresenter(tag).GoBack(navigationMap.GetView(previous));
            await EnterAsync(previous, tag, isForwardNavigation: false);
        }

        public bool CanGoBack(string tag = "default")
        {
            return GetHistory(tag).Count > 1;
        }

        private List<IViewModel> GetHistory(string tag)
        {
            if (!histories.TryGetValue(tag, out List<IViewModel>? history))
            {
                history = new List<IViewModel>();
                histories.Add(tag, history);
            }

            return history;
        }

        private async Task LeaveAsync(IViewModel viewModel, bool isForwardNavigation)
        {
            await viewModel.HandleNavigatingFromAsync(isForwardNavigation);
            if (navigationMap.GetView(viewModel) is INavigationPage page)
            {
                page.HandleNavigatingFrom();
            }
        }

        private async Task EnterAsync(IViewModel viewModel, string tag, bool isForwardNavigation)
        {
            if (navigationMap.GetView(viewModel) is INavigationPage page)
            {
                page.HandleNavigatingTo();
            }

            await viewModel.HandleNavigatingToAsync(isForwardNavigation);
            messenger.Send(new NavigatedMessage(viewModel, tag));
        }
    }
}
