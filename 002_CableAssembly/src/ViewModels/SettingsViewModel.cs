/*
 * Backs the settings screen, showing server, database, station, printer, theme and culture state
 * to the view and offering admin-gated commands for refresh, clearing the database connection and
 * opening the print application. Almost all state changes arrive as messenger messages registered
 * in the constructor: user changes set the permission flags, test and refresh messages set the
 * busy flags, and each setter re-evaluates the affected commands. The refresh command sends
 * RefreshStartedMessage and RefreshFinishedMessage, and this class receives them too, so its own
 * RefreshInProgress flag disables the command while the refresh runs. As a catalog observer it
 * rewrites its localized "N/A" texts when the language changes. As a theme observer it keeps
 * SelectedTheme matching the theme service.
 */
using CableAssembly.Messages;
using CableAssembly.Messages.Database;
using CableAssembly.Messages.Refresh;
using CableAssembly.Messages.Status;
using CableAssembly.Models;
using CableAssembly.Models.Legacy;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Stations;
using CableAssembly.ViewModels.Devices;
using CableAssembly.ViewModels.Factories;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using NGettext;
using Cybevel.Core;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Navigation;
using Cybevel.Core.Presentation;
using Cybevel.Core.Security;
using Cybevel.Core.Theming;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CableAssembly.ViewModels
{
    internal class SettingsViewModel : MenuViewModelBase, Cybevel.Core.IObserver<ICatalog>, Cybevel.Core.IObserver<EApplicationTheme>
    {
        private readonly INavigationService navigationService;
        private readonly ILoggingService loggingService;
        private readonly ILogger<SettingsViewModel> logger;
        private readonly IDialogService dialogService;
        private readonly IPasswordService passwordService;
        private readonly IThemeService themeService;
        private readonly Server server;
        /// <summary>
        /// Set only by UpdateServerInfo, to either the connected server's address or the localized
        /// "N/A".
        /// </summary>
        private string serverAddress;
        private string serverVersion;
        private string version;
        private readonly OperationsCoordinator operationsCoordinator;
        private readonly StationsManager stationsManager;
        private readonly MS12001Database ms12001Database;
        private readonly string printApplicationPath;
        /// <summary>
        /// True only while the current user is Admin, per HandleUserChangedMessage; gates clearing
        /// the database and opening the print application.
        /// </summary>
        private bool canModifySettings;
        private bool canModifyServer;
        /// <summary>
        /// Raised by TestStartedMessage and cleared by NoTestStatusMessage or
        /// TestAbortedStatusMessage; blocks refresh and database clearing while set.
        /// </summary>
        private bool testInProgress;
        private bool changingServer;
        private bool changingStation;
        private bool changingDatabase;
        private bool changingPrinter;
        private bool showUSBWarningMessage;
        private bool refreshInProgress;
        /// <summary>
        /// Built once in the constructor from the theme list passed in; Update(EApplicationTheme)
        /// looks up the selected theme here, so the list must contain every theme the theme service
        /// can report.
        /// </summary>
        private readonly List<ApplicationThemeViewModel> themes;
        private ApplicationThemeViewModel selectedTheme;
        private NewServerViewModel newServer;
        private StationSelectionViewModel stationSelectionViewModel;
        private StationViewModel selectedStation;
        private NewDatabaseViewModel newDatabase;
        private readonly StationViewModelFactory stationViewModelFactory;
        private CulturesViewModel culturesViewModel;
        private AsyncRelayCommand refreshSettingsCommand;
        private AsyncRelayCommand clearDatabaseCommand;
        private AsyncRelayCommand openPrintApplicationCommand;
        private RelayCommand<ApplicationThemeViewModel> changeThemeCommand;
        private string databaseConnectionDescription;
        /// <summary>
        /// Set by DatabaseChangedMessage and cleared by DatabaseClearedMessage; while false, the
        /// connection description is the localized "N/A".
        /// </summary>
        private bool databaseConnected;

        public SettingsViewModel(Server server, OperationsCoordinator operationsCoordinator, StationsManager stationsManager, MS12001Database ms12001Database, Version cableAssemblyVersion, UserViewModel user, NewServerViewModel newServer, NewDatabaseViewModel newDatabase, StationSelectionViewModel stationSelection, CulturesViewModel cultures, StationViewModelFactory stationViewModelFactory, DeviceViewModelFactory deviceViewModelFactory, ICatalogProvider catalogProvider, INavigationService navigationService, IPasswordService passwordService, IDialogService dialogService, IThemeService themeService, ILoggingService loggingService, ILogger<SettingsViewModel> logger, List<EApplicationTheme> themes, string printApplicationPath)
            : base(catalogProvider)
        {
            this.server = server;
            this.operationsCoordinator = operationsCoordinator;
            this.stationsManager = stationsManager;
            this.ms12001Database = ms12001Database;
            // The catalogProvider field is inherited from the base class rather than declared
            // here; the Name property and all localized strings read its CurrentCatalog.
            this.catalogProvider = catalogProvider;
            this.navigationService = navigationService;
            this.dialogService = dialogService;
            this.loggingService = loggingService;
            this.logger = logger;
            this.passwordService = passwordService;
            this.themeService = themeService;
            this.printApplicationPath = printApplicationPath;

            this.stationViewModelFactory = stationViewModelFactory;

            Version = cableAssemblyVersion.ToString();
            // NewServer must be assigned before ChangingServer is set below, because setting
            // ChangingServer to false writes to NewServer.ServerIP and Username and would throw on
            // a null NewServer.
            NewServer = newServer;
            NewDatabase = newDatabase;
            StationSelection = stationSelection;
            Cultures = cultures;

            this.themes = new List<ApplicationThemeViewModel>();
            themes.ForEach(theme =>
            {
                this.themes.Add(new ApplicationThemeViewModel(theme, catalogProvider));
            });

            // This setter calls NotifyCanExecuteChanged on three commands, and the lazy command
            // getters create them on first access here.
            CanModifySettings = false;
            CanModifyServer = true;
            ChangingServer = false;
            ChangingStation = false;

            // Each handler gets the recipient back as r and casts it, so the lambdas don't capture
            // this.
            Messenger.Register<ServerChangedMessage>(this, (r, m) => ((SettingsViewModel)r).HandleServerChangedMessage(m));
            Messenger.Register<RefreshStartedMessage>(this, (r, m) => ((SettingsViewModel)r).HandleRefreshStartedMessage(m));
            Messenger.Register<RefreshFinishedMessage>(this, (r, m) => ((SettingsViewModel)r).HandleRefreshFinishedMessage(m));
            Messenger.Register<DatabaseChangedMessage>(this, (r, m) => ((SettingsViewModel)r).HandleDatabaseChangedMessage(m));
            Messenger.Register<ConnectingToDatabaseErrorMessage>(this, (r, m) => ((SettingsViewModel)r).HandleConnectingToDatabaseErrorMessage(m));
            Messenger.Register<DatabaseClearedMessage>(this, (r, m) => ((SettingsViewModel)r).HandleDatabaseClearedMessage(m));
            Messenger.Register<UserChangedMessage>(this, (r, m) => ((SettingsViewModel)r).HandleUserChangedMessage(m));
            Messenger.Register<StationChangedMessage>(this, (r, m) => ((SettingsViewModel)r).HandleStationChangedMessage(m));
            Messenger.Register<PrinterChangedMessage>(this, (r, m) => ((SettingsViewModel)r).HandlePrinterChangedMessage(m));
            Messenger.Register<TestStartedMessage>(this, (r, m) => ((SettingsViewModel)r).HandleTestStartedMessage(m));
            Messenger.Register<NoTestStatusMessage>(this, (r, m) => ((SettingsViewModel)r).HandleNoTestStatusMessage(m));
            Messenger.Register<TestAbortedStatusMessage>(this, (r, m) => ((SettingsViewModel)r).HandleTestAbortedStatusMessage(m));

            databaseConnected = false;
            // Runs the catalog update once at startup so ServerAddress, ServerVersion and
            // DatabaseConnectionDescription start with localized text instead of null.
            Update(catalogProvider.CurrentCatalog);

            themeService.WeakSubscribe(this);
        }

        public override string Name
        {
            get
            {
                return catalogProvider.CurrentCatalog.GetString("Settings");
            }
        }

        public string Version
        {
            get { return version; }
            private set { SetProperty(ref version, value); }
        }

        public NewServerViewModel NewServer
        {
            get { return newServer; }
            private set { SetProperty(ref newServer, value); }
        }

        public NewDatabaseViewModel NewDatabase
        {
            get { return newDatabase; }
            private set { SetProperty(ref newDatabase, value); }
        }

        public StationSelectionViewModel StationSelection
        {
            get { return stationSelectionViewModel; }
            private set { SetProperty(ref stationSelectionViewModel, value); }
        }

        public StationViewModel SelectedStation
        {
            get { return selectedStation; }
            private set { SetProperty(ref selectedStation, value); }
        }

        public CulturesViewModel Cultures
        {
            get { return culturesViewModel; }
            private set { SetProperty(ref culturesViewModel, value); }
        }

        public List<ApplicationThemeViewModel> Themes
        {
            get { return themes; }
        }

        /// <summary>
        /// Null assignments are ignored, so a view that clears its selection can't leave the
        /// settings without a selected theme.
        /// </summary>
        public ApplicationThemeViewModel SelectedTheme
        {
            get { return selectedTheme; }
            set
            {
                if (value != null)
                {
                    SetProperty(ref selectedTheme, value);
                }
            }
        }

        /// <summary>
        /// Each change re-evaluates all three commands whose can-execute checks read this flag.
        /// </summary>
        public bool CanModifySettings
        {
            get { return canModifySettings; }
            private set
            {
                SetProperty(ref canModifySettings, value);
                OpenPrintApplicationCommand.NotifyCanExecuteChanged();
                RefreshSettingsCommand.NotifyCanExecuteChanged();
                ClearDatabaseCommand.NotifyCanExecuteChanged();
            }
        }

        public bool CanModifyServer
        {
            get { return canModifyServer; }
            private set { SetProperty(ref canModifyServer, value); }
        }

        public bool TestInProgress
        {
            get { return testInProgress; }
            set
            {
                SetProperty(ref testInProgress, value);
                OpenPrintApplicationCommand.NotifyCanExecuteChanged();
                RefreshSettingsCommand.NotifyCanExecuteChanged();
                ClearDatabaseCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Leaving server-change mode clears the IP and username entered in the new-server form, so
        /// it opens empty the next time.
        /// </summary>
        public bool ChangingServer
        {
            get { return changingServer; }
            set
            {
                SetProperty(ref changingServer, value);
                if (!ChangingServer)
                {
                    NewServer.ServerIP = string.Empty;
                    NewServer.Username = string.Empty;
                }
            }
        }

        public bool ChangingStation
        {
            get { return changingStation; }
            set
            {
                SetProperty(ref changingStation, value);
            }
        }

        public bool ChangingDatabase
        {
            get { return changingDatabase; }
            set
            {
                SetProperty(ref changingDatabase, value);
            }
        }

        public bool ChangingPrinter
        {
            get { return changingPrinter; }
            set
            {
                SetProperty(ref changingPrinter, value);
            }
        }

        /// <summary>
        /// Only the print and refresh commands read this flag, so ClearDatabaseCommand is not
        /// notified.
        /// </summary>
        public bool RefreshInProgress
        {
            get { return refreshInProgress; }
            private set
            {
                SetProperty(ref refreshInProgress, value);
                OpenPrintApplicationCommand.NotifyCanExecuteChanged();
                RefreshSettingsCommand.NotifyCanExecuteChanged();
            }
        }

        public string ServerAddress
        {
            get { return serverAddress; }
            private set { SetProperty(ref serverAddress, value); }
        }

        public string ServerVersion
        {
            get { return serverVersion; }
            private set { SetProperty(ref serverVersion, value); }
        }

        public string DatabaseConnectionDescription
        {
            get { return databaseConnectionDescription; }
            private set { SetProperty(ref databaseConnectionDescription, value); }
        }

        public bool ShowUSBWarningMessage
        {
            get { return showUSBWarningMessage; }
            private set { SetProperty(ref showUSBWarningMessage, value); }
        }

        /// <summary>
        /// Created on first access and then reused; can execute only when no refresh and no test is
        /// running.
        /// </summary>
        public AsyncRelayCommand RefreshSettingsCommand
        {
            get
            {
                if (refreshSettingsCommand == null)
                {
                    refreshSettingsCommand = new AsyncRelayCommand(async () =>
                    {
                        // This class handles its own RefreshStartedMessage, which sets
                        // RefreshInProgress and disables the command until RefreshFinishedMessage
                        // arrives.
                        Messenger.Send(new RefreshStartedMessage());

                        try
                        {
                            await operationsCoordinator.FullRefreshAsync();
                            Messenger.Send(new RefreshFinishedMessage());
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "Could not refresh server settings.");
                            loggingService.Log(ELogLevel.ERROR, catalogProvider.CurrentCatalog.GetString("Could not refresh server settings. Error: {0}.", ex.Message));
                            // The finished message is sent before the error dialog is awaited, so
                            // the busy state clears even while the dialog is open.
                            Messenger.Send(new RefreshFinishedMessage());
                            await dialogService.ShowErrorAsync(catalogProvider.CurrentCatalog.GetString("Could not refresh server settings."), "");
                        }
                    },
                    () => { return !RefreshInProgress && !TestInProgress; });
                }

                return refreshSettingsCommand;
            }
        }

        public AsyncRelayCommand ClearDatabaseCommand
        {
            get
            {
                if (clearDatabaseCommand == null)
                {
                    clearDatabaseCommand = new AsyncRelayCommand(async () =>
                    {
                        // The dialog returns the index of the chosen button; index 1 is "No" in
                        // this list, so only that answer cancels and any other result goes on to
                        // clear.
                        if (await dialogService.ShowMessageAsync(catalogProvider.CurrentCatalog.GetString("Clear the database connection?"), new List<string>() { catalogProvider.CurrentCatalog.GetString("Yes"), catalogProvider.CurrentCatalog.GetString("No") }, "") == 1)
                        {
                            return;
                        }

                        // The connection description is not changed here; it changes when a
                        // DatabaseClearedMessage arrives.
                        await ms12001Database.ClearDatabaseAsync();
                    },
                    () => { return CanModifySettings && !TestInProgress; });
                }
                return clearDatabaseCommand;
            }
        }


        public AsyncRelayCommand OpenPrintApplicationCommand
        {
            get
            {
                if (openPrintApplicationCommand == null)
                {
                    openPrintApplicationCommand = new AsyncRelayCommand(async () =>
                    {
                        try
                        {
                            // Starts the configured path as a process and returns without waiting
                            // for it; a missing or invalid path throws and goes to the catch
                            // below.
                            Process.Start(printApplicationPath);
                        }
                        catch(Exception ex)
                        {
                            logger.LogError(ex, "Could not open print application. Path: {printApplicationPath}", printApplicationPath);
                            loggingService.Log(ELogLevel.ERROR, catalogProvider.CurrentCatalog.GetString("Could not open print application. Error: {0} Path: {1}", ex.Message + Environment.NewLine, printApplicationPath));
                            // The dialog text puts two line breaks after the error message, where
                            // the log entry above uses one.
                            await dialogService.ShowErrorAsync(catalogProvider.CurrentCatalog.GetString("Could not open print application. Error: {0} Path: {1}", ex.Message + Environment.NewLine + Environment.NewLine, printApplicationPath), catalogProvider.CurrentCatalog.GetString("Error!"));
                        }
                    },
                    () => { return CanModifySettings; });
                }

                return openPrintApplicationCommand;
            }
        }

        public RelayCommand<ApplicationThemeViewModel> ChangeThemeCommand
        {
            get
            {
                if (changeThemeCommand == null)
                {
                    changeThemeCommand = new RelayCommand<ApplicationThemeViewModel>(newTheme =>
                    {
                        // SelectedTheme is not set here; it follows when the theme service reports
                        // the new theme through Update(EApplicationTheme), since this object is
                        // subscribed to it.
                        themeService.SetApplicationTheme(newTheme.ApplicationTheme);
                    }, newTheme => true);
                }

                return changeThemeCommand;
            }
        }
        public override async Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            await base.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
            // Set on every navigation to this page, so the new-server form by default sets the
            // default station together with the server.
            NewServer.SetDefaultStationWithServer = true;
        }

        public override async Task HandleNavigatingFromAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
        {
            await base.HandleNavigatingFromAsync(isForwardNavigation, cancellationToken);
        }

        private void UpdateServerInfo()
        {
            // A null or disconnected server shows the localized "N/A" for both address and
            // version.
            if (server == null || !server.IsConnected)
            {
                ServerAddress = catalogProvider.CurrentCatalog.GetString("N/A");
                ServerVersion = catalogProvider.CurrentCatalog.GetString("N/A");
                return;
            }

            ServerAddress = server.Address;
            ServerVersion = server.Version.ToString();
        }

        /// <summary>
        /// Writes only the "N/A" case; while connected, the server\database text set by
        /// HandleDatabaseChangedMessage is not localized and is left alone on catalog changes.
        /// </summary>
        private void UpdateDatabaseConnectionDescription()
        {
            if (!databaseConnected)
            {
                DatabaseConnectionDescription = catalogProvider.CurrentCatalog.GetString("N/A");
            }
        }

        private void HandleServerChangedMessage(ServerChangedMessage message)
        {
            // After a server change the server setting is editable again only if the current user
            // may modify settings.
            CanModifyServer = CanModifySettings;
            UpdateServerInfo();
            ChangingServer = false;
        }

        private void HandleDatabaseChangedMessage(DatabaseChangedMessage message)
        {
            databaseConnected = true;
            // Joins the database's server and database names with a backslash, e.g. server "SQL1"
            // and database "Cables" show as "SQL1\Cables".
            DatabaseConnectionDescription = ms12001Database.Server + "\\" + ms12001Database.Database;
            ChangingDatabase = false;
        }

        private void HandleConnectingToDatabaseErrorMessage(ConnectingToDatabaseErrorMessage message)
        {
            // A failed connection attempt also leaves database-change mode, so the form closes
            // either way.
            ChangingDatabase = false;
        }

        private void HandleDatabaseClearedMessage(DatabaseClearedMessage message)
        {
            databaseConnected = false;
            UpdateDatabaseConnectionDescription();
        }

        private void HandleUserChangedMessage(UserChangedMessage message)
        {
            // Any user other than Admin loses both settings and server rights.
            CanModifySettings = message.NewUser == EUser.Admin;

            CanModifyServer = CanModifySettings;
        }

        private void HandleStationChangedMessage(StationChangedMessage message)
        {
            SelectedStation = stationViewModelFactory.CreateStationViewModel(message.NewStation);
            // The USB warning shows only for a local station when the stations manager reports it
            // can't detect local station devices; a remote station never shows it.
            ShowUSBWarningMessage = (message.NewStation is LocalStation) && (!stationsManager.CanDetectLocalStationDevices);
            ChangingStation = false;
        }

        private void HandlePrinterChangedMessage(PrinterChangedMessage message)
        {
            ChangingPrinter = false;
        }

        private void HandleTestStartedMessage(TestStartedMessage message)
        {
            TestInProgress = true;
        }

        private void HandleNoTestStatusMessage(NoTestStatusMessage message)
        {
            TestInProgress = false;
        }

        private void HandleTestAbortedStatusMessage(TestAbortedStatusMessage message)
        {
            TestInProgress = false;
        }

        private void HandleRefreshStartedMessage(RefreshStartedMessage message)
        {
            RefreshInProgress = true;
        }

        private void HandleRefreshFinishedMessage(RefreshFinishedMessage message)
        {
            RefreshInProgress = false;
        }

        /// <summary>
        /// Called when the language changes and once from the constructor; re-reads every localized
        /// server and database text.
        /// </summary>
        public override void Update(ICatalog value)
        {
            base.Update(value);
            UpdateServerInfo();
            UpdateDatabaseConnectionDescription();
        }

        public void Update(EApplicationTheme value)
        {
            // First throws InvalidOperationException if the reported theme isn't among the themes
            // passed to the constructor.
            SelectedTheme = Themes.First(theme => theme.ApplicationTheme == value);
        }
    }
}
