/*
 * Tracks whether the application runs in operator or admin mode and handles logging in and out.
 * Login fetches a password by tag, authenticates it against the server, hands the returned token
 * to the token handler and broadcasts an Admin UserChangedMessage. Logout broadcasts Operator. The
 * commands never set User themselves: each instance listens for UserChangedMessage and sets User
 * when the message arrives. Setting User refreshes the localized Title and raises IsAdmin, and
 * Title is refreshed again whenever the catalog provider reports a new language.
 */
using System;
using System.Net;
using System.Security;
using System.Text;
using CableAssembly.Models.Servers;
using CableAssembly.Passwords;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.ViewModel;
using Cybevel.Core.Presentation;
using NGettext;
using Cybevel.TestPlanAutomation.Servers;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Security;
using Cybevel.Core.Logging;
using CableAssembly.Messages;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;

namespace CableAssembly.ViewModels
{
    /// <summary>
    /// User View Model
    /// </summary>
    internal class UserViewModel : ViewModelBase, Cybevel.Core.IObserver<ICatalog>
    {
        /// <summary>
        /// Starts as Operator, set in the constructor. UpdateTitle throws for any value other than
        /// Admin or Operator.
        /// </summary>
        private EUser user;
        /// <summary>
        /// Set from outside. A successful login and a logout both reset it to false, while a
        /// rejected password leaves it unchanged.
        /// </summary>
        private bool changingUser;
        private string title;
        private bool loginFailed;
        private readonly PasswordSourceManager passwordSourceManager;
        private readonly Server server;
        /// <summary>
        /// Supplies the tag under which passwordSourceManager looks up the login password.
        /// </summary>
        private readonly LoginPasswordTag loginPasswordTag;
        private string loginUsername;
        private readonly ITokenHandler tokenHandler;
        private readonly ICatalogProvider catalogProvider;
        private readonly IDialogService dialogService;
        private readonly ILoggingService loggingService;
        private readonly ILogger<UserViewModel> logger;
        private RelayCommand logoutCommand;
        private AsyncRelayCommand loginCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserViewModel"/> class.
        /// </summary>
        public UserViewModel(Server server, PasswordSourceManager passwordSourceManager, LoginPasswordTag loginPasswordTag,
            ITokenHandler tokenHandler, ICatalogProvider catalogProvider, IDialogService dialogService, ILoggingService loggingService, 
            ILogger<UserViewModel> logger)
        {
            this.passwordSourceManager = passwordSourceManager;
            this.catalogProvider = catalogProvider;
            this.loggingService = loggingService;
            this.logger = logger;
            this.dialogService = dialogService;
            this.server = server;
            this.tokenHandler = tokenHandler;
            this.loginPasswordTag = loginPasswordTag;

            // Registers for catalog changes, which arrive through Update and rebuild Title in the
            // new language.
            catalogProvider.WeakSubscribe(this);
            // Goes through the property rather than the field so the initial Title is computed as
            // well. That step needs catalogProvider, which is assigned above.
            User = EUser.Operator;

            // Setup to listen for user mode change requests.
            Messenger.Register<UserViewModel, UserChangedMessage>(this, (r, m) => r.HandleUserChangedMessage(m));
        }

        /// <summary>
        /// Gets the name of the view model.
        /// </summary>
        public override string Name => "User";

        //// Login

        /// <summary>
        /// Gets or sets the login username.
        /// </summary>
        public string LoginUsername
        {
            get => loginUsername;
            set => SetProperty(ref loginUsername, value);
        }

        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        public EUser User
        {
            get => user;
            set
            {
                // IsAdmin is derived from User, so its change is raised by hand. UpdateTitle runs
                // on every assignment; for an unsupported mode it throws after the new value has
                // already been stored.
                SetProperty(ref user, value);
                UpdateTitle();
                OnPropertyChanged(nameof(IsAdmin));
            }
        }

        /// <summary>
        /// Gets the title..
        /// </summary>
        public string Title
        {
            get => title;
            private set => SetProperty(ref title, value);
        }

        /// <summary>
        /// Gets a value indicating wheteher the login failed.
        /// </summary>
        public bool LoginFailed
        {
            get => loginFailed;
            private set => SetProperty(ref loginFailed, value);
        }
        
        /// <summary>
        /// Gets a value indicating whether the user has admin privilieges.
        /// </summary>
        public bool IsAdmin => User == EUser.Admin;

        /// <summary>
        /// Gets or sets the changing user flag.
        /// </summary>
        public bool ChangingUser
        {
            get => changingUser;
            set => SetProperty(ref changingUser, value);
        }

        /// <summary>
        /// Gets the login command.
        /// </summary>
        public AsyncRelayCommand LoginCommand => loginCommand ??= new AsyncRelayCommand(async () =>
        {
            logger.LogInformation("Authenticating password...");
            loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("Authenticating password..."));

            // Cleared first so the failure flag from an earlier attempt does not stay set while
            // this attempt runs.
            LoginFailed = false;
            var password = passwordSourceManager.GetPassword(loginPasswordTag.Tag);
            // The SecureString is made read-only before it is wrapped in the NetworkCredential.
            password.MakeReadOnly();
            var credential = new NetworkCredential(LoginUsername, password);

            try
            {
                var response = await server.AuthenticateUserAsync(credential);
                // Once the server call returns, the password and the credential's secure copy are
                // disposed and both locals are nulled. If a later step throws, the
                // null-conditional calls in the catch block then skip them.
                password.Dispose();
                credential.SecurePassword.Dispose();
                password = null;
                credential = null;

                if (response.Authenticated)
                {
                    logger.LogInformation("Password authenticated.");
                    loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("Password authenticated."));
                    // The token is stored first, then Admin is broadcast (this instance also
                    // receives it and sets User), and only then is ChangingUser cleared.
                    tokenHandler.HandleToken(response.Token);
                    Messenger.Send(new UserChangedMessage(EUser.Admin));
                    ChangingUser = false;
                }
                else
                {
                    // A rejected password is not treated as an error. It only sets LoginFailed and
                    // logs a warning; no dialog is shown and ChangingUser stays true.
                    LoginFailed = true;
                    logger.LogWarning("Invalid username or password entered.");
                    loggingService.Log(ELogLevel.Warn, catalogProvider.CurrentCatalog.GetString("Invalid username or password entered."));
                }
            }
            catch (Exception e)
            {
                // Disposes whatever the try block had not already released. If
                // AuthenticateUserAsync itself threw, both the password and the credential are
                // still set here.
                password?.Dispose();
                credential?.SecurePassword.Dispose();

                logger.LogError(e, "Could not authenticate user.");
                loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Could not authenticate user. Error: {0}", e.Message));
                // Failures are logged and shown in a dialog rather than rethrown, so the command's
                // task completes normally.
                await dialogService.ShowErrorAsync(catalogProvider.CurrentCatalog.GetString("Could not authenticate user."));
            }
        }, () => true);

        /// <summary>
        /// Gets the log out command.
        /// </summary>
        public RelayCommand LogoutCommand => logoutCommand ??= new RelayCommand(() =>
        {
            // Only broadcasts the change; User becomes Operator when this instance's own handler
            // receives the message.
            Messenger.Send(new UserChangedMessage(EUser.Operator));
            ChangingUser = false;
        }, () => true);

        #region Methods

        private void UpdateTitle()
        {
            // Text comes from the catalog that is current at call time, so Title follows whichever
            // language is active when User changes or Update runs.
            switch (User)
            {
                case EUser.Admin:
                    Title = catalogProvider.CurrentCatalog.GetString("Admin");
                    break;
                case EUser.Operator:
                    Title = catalogProvider.CurrentCatalog.GetString("Operator");
                    break;
                default:
                    throw new NotImplementedException("User mode is not implemented.");
            }
        }

        /// <summary>
        /// Registered in the constructor, so every UserChangedMessage arrives here, including the
        /// ones this instance's own commands send.
        /// </summary>
        private void HandleUserChangedMessage(UserChangedMessage message)
        {
            User = message.NewUser;
        }

        #endregion

        /// <inheritdoc/>
        public void Update(ICatalog value)
        {
            // Update the title based on the new language.
            UpdateTitle();
        }
    }
}
