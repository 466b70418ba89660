/*
 * Collects a server address and a user name, validates the address as the user types, and
 * authenticates against the server through one asynchronous command. The command reads the
 * password from the password source manager by tag. It passes the password, the address and the
 * default-station choice to the operations coordinator. On success it hands the returned token to
 * the token handler and announces the admin user. Every attempt, successful or not, ends by
 * re-enabling the command and, for a local station that cannot detect devices, warning that a VISA
 * driver is missing.
 */
using CableAssembly.Models.Stations;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Messages;
using Cybevel.Core.Presentation;
using Cybevel.Core.Security;
using Cybevel.Core.ViewModel;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Windows.Documents;
using CableAssembly.Messages;
using CableAssembly.Passwords;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Cybevel.TestPlanAutomation.Servers;

namespace CableAssembly.ViewModels
{
    internal class NewServerViewModel : ViewModelBase
    {
        private string serverIP;
        private string username;
        private readonly CableAssembly.Models.OperationsCoordinator operationsCoordinator;
        private bool isConnecting;
        AsyncRelayCommand connectServerCommand;
        private bool setDefaultStationWithServer;
        private readonly PasswordSourceManager passwordSourceManager;
        private readonly NewServerPasswordTag newServerPasswordTag;
        private readonly ITokenHandler tokenHandler;
        private readonly ICatalogProvider catalogProvider;
        private readonly IDialogService dialogService;
        private readonly ILoggingService loggingService;
        private readonly ILogger<NewServerViewModel> logger;

        public NewServerViewModel(CableAssembly.Models.OperationsCoordinator operationsCoordinator, PasswordSourceManager passwordSourceManager, NewServerPasswordTag newServerPasswordTag, ITokenHandler tokenHandler, ICatalogProvider catalogProvider, IDialogService dialogService, ILoggingService loggingService, ILogger<NewServerViewModel> logger)
        {
            this.operationsCoordinator = operationsCoordinator;
            this.passwordSourceManager = passwordSourceManager;
            this.newServerPasswordTag = newServerPasswordTag;
            this.tokenHandler = tokenHandler;
            this.catalogProvider = catalogProvider;
            this.dialogService = dialogService;
            this.loggingService = loggingService;
            this.logger = logger;
        }

        public string ServerIP
        {
            get { return serverIP; }
            set
            {
                // Bypasses SetProperty, so validation runs and the change is raised on every
                // assignment, even when the value is unchanged.
                serverIP = value;
                ValidateNewServerIP();
                OnPropertyChanged(nameof(ServerIP));
            }
        }

        public string Username
        {
            get { return username; }
            set 
            {
                SetProperty(ref username, value);
            }
        }

        public override string Name
        {
            get => "Set Server";
        }

        public bool IsConnecting
        {
            get { return isConnecting; }
            private set 
            { 
                // Refreshes the command's can-execute state, which is the negation of
                // IsConnecting.
                SetProperty(ref isConnecting, value);
                ConnectServerCommand.NotifyCanExecuteChanged();
            }
        }

        public bool SetDefaultStationWithServer
        {
            get { return setDefaultStationWithServer; }
            set { SetProperty(ref setDefaultStationWithServer, value); }
        }

        public AsyncRelayCommand ConnectServerCommand
        {
            get
            {
                // Built on first access and then cached. The lambda reads ServerIP, Username and
                // SetDefaultStationWithServer when it runs, not when it is built.
                connectServerCommand ??= new AsyncRelayCommand(async () =>
                    {
                        // The outer try catches failures outside the inner try, such as reading
                        // the password or building the credential, which the inner catch would not
                        // see.
                        try
                        {
                            IsConnecting = true;
                            var password = passwordSourceManager.GetPassword(newServerPasswordTag.Tag);
                            password.MakeReadOnly();
                            var credential = new NetworkCredential(Username, password);

                            try
                            {
                                // IPAddress.Parse throws on an address that failed validation, and
                                // the inner catch below handles that exception.
                                var xnsResponse = await operationsCoordinator.SetServerAndAuthenticateUserAsync(IPAddress.Parse(ServerIP), credential, SetDefaultStationWithServer);
                                // The password and credential are disposed as soon as the call
                                // returns, before the response is examined.
                                password.Dispose();
                                credential.SecurePassword.Dispose();
                                password = null;
                                credential = null;

                                // A rejected login is not an exception. It is logged and shown in
                                // an error dialog, and the inputs stay filled so the user can
                                // correct them.
                                if (xnsResponse.Authenticated)
                                {
                                    tokenHandler.HandleToken(xnsResponse.Token);
                                    // Announces the admin user; LogsViewModel grants access to its
                                    // page when it receives this message.
                                    Messenger.Send(new UserChangedMessage(EUser.Admin));
                                    ServerIP = string.Empty;
                                    Username = string.Empty;
                                }
                                else
                                {
                                    logger.LogError("Could not connect to server {serverIP}. Invalid username or password entered.", ServerIP);
                                    loggingService.Log(ELogLevel.Warning, catalogProvider.CurrentCatalog.GetString("Could not connect to server {0}. Invalid username or password entered.", ServerIP));
                                    await dialogService.ShowErrorAsync(catalogProvider.CurrentCatalog.GetString("Could not connect to server. Invalid username or password entered."));
                                }
                            }
                            catch (Exception ex)
                            {
                                // Disposes the same password and credential on the failure path
                                // before reporting the exception message.
                                password.Dispose();
                                credential.SecurePassword.Dispose();
                                password = null;
                                credential = null;
                                logger.LogError(ex, "Could not authenticate user.");
                                loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Could not authenticate user. Error: {0}.", ex.Message));
                                await dialogService.ShowErrorAsync(ex.Message);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "Could not connect to server {serverIP}.", ServerIP);
                            loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Could not connect to server {0}. Error: {1}.", ServerIP, ex.Message));
                            await dialogService.ShowErrorAsync(ex.Message);
                        }

                        // The command is re-enabled before the VISA check, so it can run again
                        // while that warning dialog is open.
                        IsConnecting = false;

                        // This check runs after every attempt, not only successful ones. It warns
                        // only when the current station is a LocalStation that cannot detect local
                        // devices.
                        if (operationsCoordinator.TestStation.Station is LocalStation && !operationsCoordinator.StationsManager.CanDetectLocalStationDevices)
                        {
                            logger.LogWarning("Could not find an installed VISA driver. VISA is required to detect/communicate with USB devices. Please install a VISA driver if you want to use local USB devices.");
                            loggingService.Log(ELogLevel.Warning, catalogProvider.CurrentCatalog.GetString("Could not find an installed VISA driver. VISA is required to detect/communicate with USB devices. Please install a VISA driver if you want to use local USB devices."));
                            await dialogService.ShowMessageAsync(catalogProvider.CurrentCatalog.GetString("Could not find an installed VISA driver. VISA is required to detect/communicate with USB devices. Please install a VISA driver if you want to use local USB devices."),
                                new List<string> { catalogProvider.CurrentCatalog.GetString("OK") }, catalogProvider.CurrentCatalog.GetString("Warning!"),
                                new List<MessageHyperlink>() { new MessageHyperlink(catalogProvider.CurrentCatalog.GetString("VISA driver"), MessageHyperlinkType.External, "https://instruments.example/resources/programming") });
                        }

                    }, () => !IsConnecting);

                return connectServerCommand;
            }
        }

        private void ValidateNewServerIP()
        {
            // Errors are cleared first, so an empty or null address counts as valid and shows no
            // error.
            ClearErrors(nameof(ServerIP));

            if (ServerIP is null || ServerIP == string.Empty)
                return;

            var IPOctets = ServerIP.Split('.');

            // Requiring exactly four dot-separated parts rejects input that TryParse alone would
            // accept, such as "10.1" or IPv6 text like "::1". For example, "10.0.0" has three
            // parts and fails here.
            if (IPOctets.Length != 4)
            {
                AddError(nameof(ServerIP), "Invalid IP address format.");
                return;
            }

            if (!IPAddress.TryParse(ServerIP, out var _))
            {
                AddError(nameof(ServerIP), "Invalid IP address format.");
            }
        }
    }
}
