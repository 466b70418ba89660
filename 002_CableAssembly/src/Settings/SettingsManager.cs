/*
 * Loads persisted settings at startup and applies them to the culture, theme, server, station,
 * database and local-station services, then saves changes back as they happen. Each settings type
 * lives under its own tag. A load method creates defaults when the file is missing and overwrites
 * it with defaults when loading throws, logging and notifying on that failure. Change messages
 * from the messenger and theme observer callbacks update the in-memory copies and save them again.
 * Each load method must run before its matching handlers fire, since the current settings fields
 * start unset.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using CableAssembly.Exceptions;
using CableAssembly.Messages;
using CableAssembly.Models;
using CableAssembly.Models.Legacy;
using CableAssembly.Models.Peripherals;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Stations;
using CableAssembly.Models.Testing;

using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Extensions.Logging;

using Cybevel.Core;
using Cybevel.Core.Globalization;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Presentation;
using Cybevel.Core.Theming;
using Cybevel.Core.Utility;

namespace CableAssembly.Settings
{
    internal class SettingsManager : Cybevel.Core.IObserver<EApplicationTheme>
    {
        /// <summary>
        /// True while a load method runs. The server, station, printer, exporter and
        /// database-changed handlers return early while it is set, so changes raised by the load
        /// itself aren't written back over the file being read. Each return and each throw in the
        /// load methods clears it first.
        /// </summary>
        private bool loadingSettings;

        /// <summary>
        /// Keys under which each settings object is saved and loaded through the save service.
        /// Changing a tag means files saved under the old tag are no longer found.
        /// </summary>
        private const string SETTINGS_TAG = "Settings";
        private const string DATABASE_SETTINGS_TAG = "Database Settings";
        private const string LOCAL_STATION_SETTINGS_TAG = "Local Station Settings";
        private const string THEME_SETTINGS_TAG = "Theme Settings";
        private const string CULTURE_SETTINGS_TAG = "Culture Settings";

        private readonly Server server;
        private readonly TestStation testStation;
        private readonly OperationsCoordinator operationsCoordinator;
        private readonly MS12001Database ms12001Database;
        private readonly StationsManager stationsManager;

        /// <summary>
        /// Set by LoadSettingsAsync, LoadDatabaseSettingsAsync and LoadLocalStationSettingsAsync.
        /// The handlers change these same objects and save them, so each load method has to run
        /// before its handlers are reached.
        /// </summary>
        private Settings currentSettings = null!;
        private DatabaseSettings currentDatabaseSettings = null!;
        private LocalStationSettings currentLocalStationSettings = null!;

        private readonly ICatalogProvider catalogProvider;
        private readonly ISaveService saveService;
        private readonly ILoggingService loggingService;
        private readonly ILogger<SettingsManager> logger;
        private readonly INotificationService notificationService;
        private readonly IThemeService themeService;
        private readonly ICultureService cultureService;

        public SettingsManager(Server server,
                               StationsManager stationsManager,
                               TestStation testStation,
                               OperationsCoordinator operationsCoordinator,
                               MS12001Database ms12001Database,
                               IThemeService themeService,
                               ICultureService cultureService,
                               ISaveService saveService,
                               ICatalogProvider catalogProvider,
                               INotificationService notificationService,
                               ILoggingService loggingService,
                               ILogger<SettingsManager> logger,
                               IMessenger messenger)
        {
            this.server = server;
            this.stationsManager = stationsManager;
            this.testStation = testStation;
            this.operationsCoordinator = operationsCoordinator;
            this.ms12001Database = ms12001Database;
            this.catalogProvider = catalogProvider;
            this.saveService = saveService;
            this.notificationService = notificationService;
            this.loggingService = loggingService;
            this.logger = logger;
            this.themeService = themeService;
            this.cultureService = cultureService;

            // Register messages
            messenger.Register<ServerChangedMessage>(this, (r, m) => ((SettingsManager)r).HandleServerChangedMessage(m));
            // Each handler reaches the instance through the recipient argument r rather than
            // capturing this in the lambda. The messenger calls these handlers for every matching
            // message, including during a load.
            messenger.Register<StationChangedMessage>(this, (r, m) => ((SettingsManager)r).HandleStationChangedMessage(m));
            messenger.Register<Messages.Database.DatabaseChangedMessage>(this, (r, m) => ((SettingsManager)r).HandleDatabaseChangedMessage(m));
            messenger.Register<Messages.Database.DatabaseClearedMessage>(this, (r, m) => ((SettingsManager)r).HandleDatabaseClearedMessage(m));
            messenger.Register<PrinterChangedMessage>(this, (r, m) => ((SettingsManager)r).HandlePrinterChangedMessage(m));
            messenger.Register<ExporterChangedMessage>(this, (r, m) => ((SettingsManager)r).HandleExporterChangedMessage(m));
            messenger.Register<CultureChangedMessage>(this, (r, m) => ((SettingsManager)r).HandleCultureChangedMessage(m));

            loadingSettings = false;
        }

        #region Save and Load

        /// <summary>
        /// Restores culture, then theme. Culture is read from application scope, and a missing file
        /// is written with en-CA. Theme is read from device scope, and a missing file is only
        /// defaulted to System, not written, so nothing here writes the theme file until Update is
        /// called.
        /// </summary>
        public async Task LoadApplicationSettingsAsync()
        {
            // Load culture settings
            CultureInfo culture;

            if (!saveService.Exists(CULTURE_SETTINGS_TAG, EScope.Application))
            {
                // Settings file doesn't exist. Create with defaults.
                culture = new CultureInfo("en-CA");
                _ = saveService.Save(culture, CULTURE_SETTINGS_TAG, EScope.Application);
            }
            else
            {
                try
                {
                    // Any exception from Load counts as an invalid file: the default is saved over
                    // it, and the warning goes to the logger, the logging service and a
                    // notification.
                    culture = saveService.Load<CultureInfo>(CULTURE_SETTINGS_TAG, EScope.Application);
                }
                catch (Exception)
                {
                    // Settings file is invalid. Overwrite with defaults.
                    culture = new CultureInfo("en-CA");
                    _ = saveService.Save(culture, CULTURE_SETTINGS_TAG, EScope.Application);

                    logger.LogWarning("Failed to load culture settings. Resetting to default culture.");
                    loggingService.Log(ELogLevel.Warning, catalogProvider.CurrentCatalog.GetString("Failed to load culture settings. Resetting to default culture."));
                    _ = await notificationService.NotifyAsync(ENotificationLevel.Warning, "Culture Settings Load Error", catalogProvider.CurrentCatalog.GetString("Failed to load culture settings. Resetting to default culture."));
                }
            }

            cultureService.SetCulture(culture);

            // Load theme settings
            EApplicationTheme theme;

            if (!saveService.Exists(THEME_SETTINGS_TAG, EScope.Device))
            {
                // Settings file doesn't exist. Use defaults.
                theme = EApplicationTheme.System;
            }
            else
            {
                try
                {
                    theme = saveService.Load<EApplicationTheme>(THEME_SETTINGS_TAG, EScope.Device);
                }
                catch (Exception)
                {
                    // Settings file is invalid. Use defaults.
                    theme = EApplicationTheme.System;

                    logger.LogWarning("Failed to load theme settings. Resetting to default theme.");
                    loggingService.Log(ELogLevel.Warning, catalogProvider.CurrentCatalog.GetString("Failed to load theme settings. Resetting to default theme."));
                    _ = await notificationService.NotifyAsync(ENotificationLevel.Warning, "Theme Settings Load Error", catalogProvider.CurrentCatalog.GetString("Failed to load theme settings. Resetting to default theme."));
                }
            }

            // Subscribing happens only after the loaded theme is applied. From here on each theme
            // change reaches Update and is saved to device scope.
            themeService.SetApplicationTheme(theme);

            // Register for theme service notifications for saving updated settings
            themeService.WeakSubscribe(this);
        }

        /// <summary>
        /// Reads the main settings, connects to the saved server and selects a station. Failures
        /// are rethrown as specific exceptions: ServerConnectionFailedException for an address that
        /// doesn't parse or a failed connect, and StationNotFoundException when no station matches.
        /// StationInitializationFailedException wraps the original error from station setup. With
        /// useLocalStationOverride the saved StationID is ignored and the first station the server
        /// lists is used.
        /// </summary>
        public async Task LoadSettingsAsync(bool useLocalStationOverride)
        {
            loadingSettings = true;

            if (!saveService.Exists(SETTINGS_TAG, EScope.Application))
            {
                // Settings file doesn't exist. Create with defaults.
                currentSettings = new Settings();
                _ = saveService.Save(currentSettings, SETTINGS_TAG, EScope.Application);
            }
            else
            {
                try
                {
                    currentSettings = saveService.Load<Settings>(SETTINGS_TAG, EScope.Application);
                }
                catch (Exception)
                {
                    // Settings file is invalid. Overwrite with defaults.
                    currentSettings = new Settings();
                    _ = saveService.Save(currentSettings, SETTINGS_TAG, EScope.Application);

                    logger.LogError("Failed to load settings. Resetting to defaults.");
                    loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Failed to load settings. Resetting to defaults."));
                    _ = await notificationService.NotifyAsync(ENotificationLevel.Error, "Settings Load Error", catalogProvider.CurrentCatalog.GetString("Failed to load settings. Resetting to defaults."));
                }
            }

            // An empty ServerIP, as in a fresh default Settings, means no server is configured.
            // The method returns without connecting, choosing a station or raising an error.
            if (currentSettings.ServerIP == string.Empty)
            {
                loadingSettings = false;
                return;
            }

            try
            {
                logger.LogInformation("Connecting to server: {serverIP}", currentSettings.ServerIP);
                // IPAddress.Parse sits inside the try, so a stored address that doesn't parse is
                // reported the same way as a failed connection.
                await operationsCoordinator.SetServerAsync(IPAddress.Parse(currentSettings.ServerIP), false);
                logger.LogInformation("Connected to server: {serverIP}", currentSettings.ServerIP);

                logger.LogInformation("Server version: {serverVersion}", server.Version);
            }
            catch (Exception)
            {
                loadingSettings = false;
                throw new ServerConnectionFailedException(catalogProvider.CurrentCatalog.GetString("Failed to connect to server."));
            }

            ICableAssemblyStation? station;

            // In both modes the choice is made from stationsManager.Stations after the server
            // connect has completed. An empty list yields null in either mode.
            if (useLocalStationOverride)
            {
                // When using the local station override mode, load the first available station from the server.
                station = stationsManager.Stations.FirstOrDefault();
            }
            else
            {
                // When not using the local station override mode, load the station with the ID specified by the configuration file.
                station = stationsManager.Stations.FirstOrDefault(serverStation => serverStation.ID == currentSettings.StationID);
            }

            // In override mode null means the server listed no stations at all; the message still
            // reports the saved StationID.
            if (station is null)
            {
                loadingSettings = false;

                logger.LogError("Server has no station with ID {stationID}.", currentSettings.StationID);
                throw new StationNotFoundException(catalogProvider.CurrentCatalog.GetString("Server has no station with ID {0}.", currentSettings.StationID));
            }

            try
            {
                // The original exception is logged with its message and kept as the inner
                // exception of the rethrown one.
                await testStation.SetStationAsync(station);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to initialize station {station}", station.Name);
                loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Failed to initialize station {0}. Error: {1}", station.Name, e.Message));

                loadingSettings = false;
                throw new StationInitializationFailedException(catalogProvider.CurrentCatalog.GetString("Failed to initialize station."), e);
            }

            loadingSettings = false;
        }

        /// <summary>
        /// Loads the MS12001 database settings and connects with the saved server, database name
        /// and authentication mode. A blank Database, the default, skips the connection. A failed
        /// connection is logged and rethrown as DatabaseConnectionFailedException.
        /// </summary>
        public async Task LoadDatabaseSettingsAsync()
        {
            loadingSettings = true;

            // Load database settings
            if (!saveService.Exists(DATABASE_SETTINGS_TAG, EScope.Application))
            {
                // Settings file doesn't exist. Create with defaults.
                currentDatabaseSettings = new DatabaseSettings();
                _ = saveService.Save(currentDatabaseSettings, DATABASE_SETTINGS_TAG, EScope.Application);
            }
            else
            {
                try
                {
                    currentDatabaseSettings = saveService.Load<DatabaseSettings>(DATABASE_SETTINGS_TAG, EScope.Application);
                }
                catch (Exception)
                {
                    // Settings file is invalid. Overwrite with defaults.
                    currentDatabaseSettings = new DatabaseSettings();
                    _ = saveService.Save(currentDatabaseSettings, DATABASE_SETTINGS_TAG, EScope.Application);

                    logger.LogError("Failed to load database settings. Resetting to defaults.");
                    loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Failed to load database settings. Resetting to defaults."));
                    _ = await notificationService.NotifyAsync(ENotificationLevel.Error, "Database Settings Load Error", catalogProvider.CurrentCatalog.GetString("Failed to load database settings. Resetting to defaults."));
                }
            }

            // Only Database is checked, so a saved Server without a database name is still treated
            // as not configured.
            if (currentDatabaseSettings.Database == string.Empty)
            {
                loadingSettings = false;
                return;
            }

            try
            {
                await ms12001Database.SetDatabaseAsync(currentDatabaseSettings.Server, currentDatabaseSettings.Database, currentDatabaseSettings.AuthenticationMode);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to connect to MS12001 database.");
                loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Failed to connect to MS12001 database. Error: {0}", e.Message));

                loadingSettings = false;
                throw new DatabaseConnectionFailedException(catalogProvider.CurrentCatalog.GetString("Failed to connect to MS12001 database."));
            }

            loadingSettings = false;
        }

        /// <summary>
        /// Loads the printer and export locations and hands them to
        /// stationsManager.SetupLocalStation, creating or resetting the file as the other load
        /// methods do. There is no early return: setup runs even when all three values are null.
        /// Any setup failure becomes LocalStationSetupFailedException, with the original message
        /// included in its text.
        /// </summary>
        public async Task LoadLocalStationSettingsAsync()
        {
            loadingSettings = true;

            // Load local station settings
            if (!saveService.Exists(LOCAL_STATION_SETTINGS_TAG, EScope.Application))
            {
                // Settings file doesn't exist. Create with defaults.
                currentLocalStationSettings = new LocalStationSettings();
                _ = saveService.Save(currentLocalStationSettings, LOCAL_STATION_SETTINGS_TAG, EScope.Application);
            }
            else
            {
                try
                {
                    currentLocalStationSettings = saveService.Load<LocalStationSettings>(LOCAL_STATION_SETTINGS_TAG, EScope.Application);
                }
                catch (Exception)
                {
                    // Settings file is invalid. Overwrite with defaults.
                    currentLocalStationSettings = new LocalStationSettings();
                    _ = saveService.Save(currentLocalStationSettings, LOCAL_STATION_SETTINGS_TAG, EScope.Application);

                    logger.LogError("Failed to load local station settings. Resetting to defaults.");
                    loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Failed to load local station settings. Resetting to defaults."));
                    _ = await notificationService.NotifyAsync(ENotificationLevel.Error, "Local Station Settings Load Error", catalogProvider.CurrentCatalog.GetString("Failed to load local station settings. Resetting to defaults."));
                }
            }

            try
            {
                stationsManager.SetupLocalStation(currentLocalStationSettings.PrinterName, currentLocalStationSettings.ExportLocation, currentLocalStationSettings.SecondExportLocation);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Failed to setup local station.");
                loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Failed to setup local station. Error: {0}", e.Message));

                loadingSettings = false;
                throw new LocalStationSetupFailedException(catalogProvider.CurrentCatalog.GetString("Failed to setup local station. {0}", e.Message));
            }

            loadingSettings = false;
        }

        #endregion

        #region Message Handlers

        /// <summary>
        /// Stores the new server's Address as ServerIP and saves the whole Settings object, so the
        /// StationID saved with it is whatever is currently in memory.
        /// </summary>
        private void HandleServerChangedMessage(ServerChangedMessage message)
        {
            if (loadingSettings)
            {
                return;
            }

            currentSettings.ServerIP = message.NewServer.Address;
            _ = saveService.Save(currentSettings, SETTINGS_TAG, EScope.Application);
        }

        /// <summary>
        /// Same pattern for the station: only StationID changes before Settings is saved.
        /// </summary>
        private void HandleStationChangedMessage(StationChangedMessage message)
        {
            if (loadingSettings)
            {
                return;
            }

            currentSettings.StationID = message.NewStation.ID;
            _ = saveService.Save(currentSettings, SETTINGS_TAG, EScope.Application);
        }

        /// <summary>
        /// Null clears the printer name and a LocalPrinter stores its Name. Any other printer type
        /// leaves the stored name as it was, though the file is still saved.
        /// </summary>
        private void HandlePrinterChangedMessage(PrinterChangedMessage message)
        {
            if (loadingSettings)
            {
                return;
            }

            if (message.NewPrinter is null)
            {
                currentLocalStationSettings.PrinterName = null;
            }
            else if (message.NewPrinter is LocalPrinter localPrinter)
            {
                currentLocalStationSettings.PrinterName = localPrinter.Name;
            }

            _ = saveService.Save(currentLocalStationSettings, LOCAL_STATION_SETTINGS_TAG, EScope.Application);
        }

        /// <summary>
        /// Within the chosen slot, null clears the path, a LocalExporter stores its Path, and other
        /// exporter types keep the old value. The file is saved in every case.
        /// </summary>
        private void HandleExporterChangedMessage(ExporterChangedMessage message)
        {
            if (loadingSettings)
            {
                return;
            }

            // Any exporter other than the first is saved as the second export location.
            if (message.Exporter == ViewModels.EExporter.First)
            {
                if (message.NewExporter is null)
                {
                    currentLocalStationSettings.ExportLocation = null;
                }
                else if (message.NewExporter is LocalExporter localExporter)
                {
                    currentLocalStationSettings.ExportLocation = localExporter.Path;
                }
            }
            else
            {
                if (message.NewExporter is null)
                {
                    currentLocalStationSettings.SecondExportLocation = null;
                }
                else if (message.NewExporter is LocalExporter localExporter)
                {
                    currentLocalStationSettings.SecondExportLocation = localExporter.Path;
                }
            }

            _ = saveService.Save(currentLocalStationSettings, LOCAL_STATION_SETTINGS_TAG, EScope.Application);
        }

        /// <summary>
        /// The message content is not used. Server, Database and AuthenticationMode are read back
        /// from ms12001Database, so what is saved is that object's state when the message is
        /// handled.
        /// </summary>
        private void HandleDatabaseChangedMessage(Messages.Database.DatabaseChangedMessage message)
        {
            if (loadingSettings)
            {
                return;
            }

            currentDatabaseSettings.Server = ms12001Database.Server;
            currentDatabaseSettings.Database = ms12001Database.Database;
            currentDatabaseSettings.AuthenticationMode = ms12001Database.AuthenticationMode;

            _ = saveService.Save(currentDatabaseSettings, DATABASE_SETTINGS_TAG, EScope.Application);
        }

        /// <summary>
        /// Unlike the database-changed handler, this one ignores loadingSettings and saves
        /// immediately. It writes the same values a new DatabaseSettings starts with, so the next
        /// LoadDatabaseSettingsAsync skips connecting.
        /// </summary>
        private void HandleDatabaseClearedMessage(Messages.Database.DatabaseClearedMessage message)
        {
            currentDatabaseSettings.Server = string.Empty;
            currentDatabaseSettings.Database = string.Empty;
            currentDatabaseSettings.AuthenticationMode = default;

            _ = saveService.Save(currentDatabaseSettings, DATABASE_SETTINGS_TAG, EScope.Application);
        }

        /// <summary>
        /// Saves the new culture in application scope, where LoadApplicationSettingsAsync reads it.
        /// This handler also runs during loads.
        /// </summary>
        private void HandleCultureChangedMessage(CultureChangedMessage message)
        {
            _ = saveService.Save(message.NewCulture, CULTURE_SETTINGS_TAG, EScope.Application);
        }

        /// <summary>
        /// Observer callback from the theme subscription made in LoadApplicationSettingsAsync. Each
        /// reported theme is saved in device scope, where the next LoadApplicationSettingsAsync
        /// call reads it back.
        /// </summary>
        public void Update(EApplicationTheme value)
        {
            _ = saveService.Save(value, THEME_SETTINGS_TAG, EScope.Device);
        }

        #endregion
    }
}
