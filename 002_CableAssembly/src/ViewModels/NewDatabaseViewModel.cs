/*
 * Collects the server, database, user and authentication mode for the legacy database and connects
 * through one asynchronous command. The password is not a bound property: the command fetches it
 * from the password source manager by tag, wraps it in a SqlCredential and disposes it afterwards.
 * Both success and failure are logged to the structured logger and the localized logging service,
 * then reported in a dialog; failure also sends a connecting-error message. Every attempt ends by
 * clearing the inputs and the stored password and re-enabling the command.
 */
using CableAssembly.Models.Legacy;
using CableAssembly.Passwords;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Messages;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.Legacy;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using CableAssembly.Messages.Database;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;

namespace CableAssembly.ViewModels
{
    internal class NewDatabaseViewModel : ViewModelBase
    {
        private readonly Models.Legacy.MS12001Database database;
        private string server;
        private string databaseName;
        private string userID;
        private AuthenticationModeViewModel selectedAuthenticationMode;
        private bool isConnecting;
        private readonly PasswordSourceManager passwordSourceManager;
        private readonly DatabasePasswordTag databasePasswordTag;
        private AsyncRelayCommand connectDatabaseCommand;

        private readonly ICatalogProvider catalogProvider;
        private readonly IDialogService dialogService;
        private readonly ILogger<NewDatabaseViewModel> logger;
        private readonly ILoggingService loggingService;

        public NewDatabaseViewModel(Models.Legacy.MS12001Database database, PasswordSourceManager passwordSourceManager, DatabasePasswordTag databasePasswordTag, ICatalogProvider catalogProvider, IDialogService dialogService, ILoggingService loggingService, ILogger<NewDatabaseViewModel> logger)
        {
            this.passwordSourceManager = passwordSourceManager;
            this.databasePasswordTag = databasePasswordTag;
            this.dialogService = dialogService;
            this.loggingService = loggingService;
            this.logger = logger;
            this.catalogProvider = catalogProvider;
            this.database = database;

            // DatabaseName starts as null, not empty.
            Server = string.Empty;
            UserID = string.Empty;
            AuthenticationModes = new List<AuthenticationModeViewModel>
            {
                new(EAuthenticationMode.WindowsAuthentication, catalogProvider),
                new(EAuthenticationMode.SQLServerAuthentication, catalogProvider)
            };
            // Windows authentication, the first entry, is selected by default, so
            // IsSQLServerAuthentication starts false.
            SelectedAuthenticationMode = AuthenticationModes[0];
        }

        public override string Name
        {
            get => "Set Database";
        }

        public string Server
        {
            get { return server; }
            set { SetProperty(ref server, value); }
        }

        public string DatabaseName
        {
            get { return databaseName; }
            set { SetProperty(ref databaseName, value); }
        }

        public string UserID
        {
            get { return userID; }
            set { SetProperty(ref userID, value); }
        }

        public AuthenticationModeViewModel? SelectedAuthenticationMode
        {
            get { return selectedAuthenticationMode; }
            set
            {
                // Null selections are ignored. Because the constructor sets the first mode, this
                // keeps the non-null assertion in IsSQLServerAuthentication from meeting null.
                if (value != null)
                {
                    SetProperty(ref selectedAuthenticationMode, value);
                    // IsSQLServerAuthentication is computed from the selection, so its change must
                    // be raised by hand.
                    OnPropertyChanged("IsSQLServerAuthentication");
                }
            }
        }

        public bool IsSQLServerAuthentication
        {
            get { return SelectedAuthenticationMode!.AuthenticationMode == EAuthenticationMode.SQLServerAuthentication; }
        }


        public IReadOnlyList<AuthenticationModeViewModel> AuthenticationModes { get; private set; }

        public bool IsConnecting
        {
            get { return isConnecting; }
            private set
            {
                SetProperty(ref isConnecting, value);
                // Also refreshes the command's can-execute state, which reads IsConnecting, so the
                // command is disabled while a connection is in progress.
                ConnectDatabaseCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Created on first access and reused. Its can-execute check keeps a second connection from
        /// starting while one is running.
        /// </summary>
        public AsyncRelayCommand ConnectDatabaseCommand => connectDatabaseCommand ??= new AsyncRelayCommand(async () =>
        {
            SqlCredential? credential = null;
            var pass = passwordSourceManager.GetPassword(databasePasswordTag.Tag);
            // SqlCredential requires a read-only SecureString, so the password is frozen before
            // the credential is built.
            pass.MakeReadOnly();
            IsConnecting = true;

            try
            {
                credential = new SqlCredential(UserID, pass);
                // An empty server name becomes ".", the local default instance. For example,
                // Server "" with DatabaseName "X" connects to X on the local machine.
                await database.SetDatabaseAsync(Server == string.Empty ? "." : Server, DatabaseName, SelectedAuthenticationMode!.AuthenticationMode, credential);

                logger.LogInformation("MS12001 database {database} connected successfully.", DatabaseName);
                loggingService.Log(ELogLevel.Info, catalogProvider.CurrentCatalog.GetString("MS12001 database {0} connected successfully.", DatabaseName));

                await dialogService.ShowMessageAsync(catalogProvider.CurrentCatalog.GetString("MS12001 database connected successfully."), new List<string> { catalogProvider.CurrentCatalog.GetString("OK") });
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Could not connect to MS12001 database {database}.", DatabaseName);
                loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Could not connect to MS12001 database {0}. Error: {1}.", DatabaseName, ex.Message));
                Messenger.Send(new ConnectingToDatabaseErrorMessage());
                await dialogService.ShowErrorAsync(catalogProvider.CurrentCatalog.GetString("Could not connect to MS12001 database."));
            }
            finally
            {
                // Disposes the password through the credential after success or failure. If the
                // credential was never built, nothing is disposed here.
                credential?.Password.Dispose();
            }

            // The inputs are cleared whatever the outcome, so a failed attempt must be retyped.
            // DatabaseName becomes empty here rather than going back to null.
            Server = string.Empty;
            DatabaseName = string.Empty;
            UserID = string.Empty;
            passwordSourceManager.ClearPassword(databasePasswordTag.Tag);
            IsConnecting = false;
        }, () => !IsConnecting);
    }
}
