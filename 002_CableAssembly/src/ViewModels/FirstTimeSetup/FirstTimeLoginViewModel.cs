using System.Threading;
using System.Threading.Tasks;
using CableAssembly.Messages;
using Cybevel.Core.Navigation;
using Cybevel.Core.ViewModel;

namespace CableAssembly.ViewModels.FirstTimeSetup
{
    /// <summary>
    /// First Time Login View Model
    /// </summary>
    internal class FirstTimeLoginViewModel : ViewModelBase
    {
        private UserViewModel user;
        private readonly INavigationService navigationService;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirstTimeLoginViewModel"/> class.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="navigationService">The navigation service.</param>
        public FirstTimeLoginViewModel(UserViewModel user, INavigationService navigationService)
        {
            User = user;
            this.navigationService = navigationService;
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        public UserViewModel User
        {
            get => user;
            private set => SetProperty(ref user, value);
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public override string Name => "First Time Login";

        /// <summary>
        /// Handles navigating to asynchronous.
        /// </summary>
        /// <param name="isForwardNavigation">True if this is a forward navigation; otherwise, false.</param>
        /// <param name="cancellationToken">The cancellation token to use to cancel the operation.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public override async Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            await base.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
            // Registered only while this page is shown, so a later admin login elsewhere does not
            // restart the setup walk-through.
            Messenger.Register<FirstTimeLoginViewModel, UserChangedMessage>(this, (r, m) => r.HandleUserChangedMessage(m));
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
            // Unregistering on leave is needed because the registration is redone on every visit.
            Messenger.Unregister<UserChangedMessage>(this);
        }

        /// <summary>
        /// async void because the messenger expects a void handler; an error thrown by the
        /// navigation is not returned to the sender.
        /// </summary>
        private async void HandleUserChangedMessage(UserChangedMessage message)
        {
            // Check if admin login was successful.
            if (message.NewUser == EUser.Admin)
            {
                // Moving onto the server configuration.
                await navigationService.NavigateToAsync<FirstTimeServerViewModel>("application");
            }
        }
    }
}
