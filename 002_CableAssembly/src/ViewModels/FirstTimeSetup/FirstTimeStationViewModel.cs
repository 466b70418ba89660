using System.Threading;
using System.Threading.Tasks;
using CableAssembly.Messages;
using Cybevel.Core.Navigation;
using Cybevel.Core.ViewModel;

namespace CableAssembly.ViewModels.FirstTimeSetup
{
    /// <summary>
    /// Last step of first-time setup: once a station is chosen, the app opens its main view.
    /// </summary>
    internal class FirstTimeStationViewModel : ViewModelBase
    {
        private StationSelectionViewModel stationSelection;
        private readonly INavigationService navigationService;

        public FirstTimeStationViewModel(StationSelectionViewModel stationSelection, INavigationService navigationService)
        {
            StationSelection = stationSelection;
            this.navigationService = navigationService;
        }

        /// <summary>
        /// Gets the name of this view model.
        /// </summary>
        public override string Name => "First Time Station Selection";

        /// <summary>
        /// Gets the station selection.
        /// </summary>
        public StationSelectionViewModel StationSelection
        {
            get => stationSelection;
            private set => SetProperty(ref stationSelection, value);
        }

        /// <summary>
        /// Handles navigating to asynchronous.
        /// </summary>
        /// <param name="isForwardNavigation">True if this is a forward navigation; otherwise, false.</param>
        /// <param name="cancellationToken">The cancellation token to use to cancel the operation.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public override async Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            await base.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
            // Registered per visit and removed when leaving, so station changes in the main app do
            // not navigate again.
            Messenger.Register<FirstTimeStationViewModel, StationChangedMessage>(this, (r, m) => r.HandleStationChangedMessage(m));
        }

        /// <summary>
        /// Handles navigating from asynchronous.
        /// </summary>
        /// <param name="isForwardNavigation">True if this is a forward navigation; otherwise, false.</param>
        /// <param name="cancellationToken">The cancellation token to use to cancel the operation.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public override async Task HandleNavigatingFromAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            await base.HandleNavigatingFromAsync(isForwardNavigation, cancellationToken);
            Messenger.Unregister<StationChangedMessage>(this);
        }

        /// <summary>
        /// Any station change finishes setup; the message content is not looked at.
        /// </summary>
        private async void HandleStationChangedMessage(StationChangedMessage message)
        {
            await navigationService.NavigateToAsync<ApplicationViewModel>("application");
        }
    }
}
