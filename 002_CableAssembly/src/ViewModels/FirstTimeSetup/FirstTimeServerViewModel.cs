using System.Threading;
using System.Threading.Tasks;
using CableAssembly.Messages;
using Cybevel.Core.Navigation;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;

namespace CableAssembly.ViewModels.FirstTimeSetup
{
    /// <summary>
    /// First Time Server View Model
    /// </summary>
    internal class FirstTimeServerViewModel : ViewModelBase
    {
        private NewServerViewModel newServer;
        private readonly INavigationService navigationService;
        private readonly IDialogService dialogService;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirstTimeServerViewModel"/> class.
        /// </summary>
        /// <param name="newServer">The new server.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="dialogService">The dialog service.</param>
        public FirstTimeServerViewModel(NewServerViewModel newServer, INavigationService navigationService, IDialogService dialogService)
        {
            this.newServer = newServer;
            this.navigationService = navigationService;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public override string Name => "First Time Server Setup";

        /// <summary>
        /// Gets the new server.
        /// </summary>
        public NewServerViewModel NewServer
        {
            get => newServer;
            private set => SetProperty(ref newServer, value);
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
            // During first-time setup the station is chosen on the next page, so saving a server
            // must not pick a default station.
            NewServer.SetDefaultStationWithServer = false;

            // Any server change moves the wizard on, whatever the message holds.
            Messenger.Register<FirstTimeServerViewModel, ServerChangedMessage>(this, (r, m) => r.HandleServerChangedMessage(m));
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
            // Without this a server change made later in the main app would send it back to
            // station setup.
            Messenger.Unregister<ServerChangedMessage>(this);
        }

        private async void HandleServerChangedMessage(ServerChangedMessage message)
        {
            // async void to fit the messenger callback; navigation errors are not returned to the
            // sender.
            await navigationService.NavigateToAsync<FirstTimeStationViewModel>("application");
        }
    }
}
