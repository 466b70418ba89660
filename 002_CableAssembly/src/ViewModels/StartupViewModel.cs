/*
 * Runs the startup sequence once navigation reaches this view model. It loads local station
 * settings, refreshes the stations, loads the full settings and station, then loads database
 * settings. Finally it navigates to the main application or to first-time server setup. Each
 * loading stage is a retry loop that shows a two-button error dialog and acts on the returned
 * button index, letting the user retry, change settings, fall back to local devices or quit. A
 * hasServer flag, reset at the start and set only by a ServerChangedMessage, decides whether
 * device and VISA warnings appear and which page follows; server start failures arrive as their
 * own message and are logged and shown as a warning.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CableAssembly.Exceptions;
using CableAssembly.Messages;
using CableAssembly.Messages.Database;
using CableAssembly.Models.Stations;
using CableAssembly.Models.Testing;
using CableAssembly.Settings;
using CableAssembly.ViewModels.FirstTimeSetup;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Messages;
using Cybevel.Core.Navigation;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;
using Application = System.Windows.Application;

namespace CableAssembly.ViewModels;

internal class StartupViewModel
    : ViewModelBase
{
    private readonly SettingsManager settingsManager;
    private readonly ICatalogProvider catalogProvider;
    private readonly ILoggingService loggingService;
    private readonly ILogger<StartupViewModel> logger;
    private readonly INavigationService navigationService;
    private readonly IDialogService dialogService;
    private readonly TestStation testStation;
    private readonly StationsManager stationsManager;
    /// <summary>
    /// Set to true only by HandleServerChangedMessage and reset at each startup run. It must
    /// already be true when LoadSettingsAsync returns for the device check, the VISA warning and
    /// navigation to the application page to apply.
    /// </summary>
    private bool hasServer = false;

    public StartupViewModel(SettingsManager settingsManager, TestStation testStation, StationsManager stationsManager, ICatalogProvider catalogProvider, INavigationService navigationService, IDialogService dialogService, ILoggingService loggingService, ILogger<StartupViewModel> logger)
    {
        this.settingsManager = settingsManager;
        this.stationsManager = stationsManager;
        this.testStation = testStation;
        this.catalogProvider = catalogProvider;
        this.loggingService = loggingService;
        this.logger = logger;
        this.navigationService = navigationService;
        this.dialogService = dialogService;
        // The handlers use the recipient argument r instead of capturing this, so the lambdas hold
        // no reference to this instance.
        Messenger.Register<NavigatedMessage>(this, (r, m) => ((StartupViewModel)r).HandleNavigatedMessage(m));
        Messenger.Register<ServerChangedMessage>(this, (r, m) => ((StartupViewModel)r).HandleServerChangedMessage(m));
        Messenger.Register<FailedToStartServerMessage>(this, (r, m) => ((StartupViewModel)r).HandlePortFailedMessage(m));
    }

    public override string Name => "Startup";

    public override async Task HandleNavigatingToAsync(bool isForwardNavigation, CancellationToken cancellationToken = default)
    {
        // Adds nothing to the base behaviour; the startup work runs from the NavigatedMessage
        // handler instead.
        await base.HandleNavigatingToAsync(isForwardNavigation, cancellationToken);
    }

    /// <summary>
    /// async void because it is a messenger callback. The whole sequence runs only when this
    /// instance is the navigation destination, so navigations to other view models are ignored.
    /// </summary>
    private async void HandleNavigatedMessage(NavigatedMessage message)
    {
        if (message.Destination == this)
        {
            // Load local station settings
            hasServer = false;
            bool useLocalStationOverride = false;
            bool retryLoad = true;
            // Loops until the local settings load or the user picks the button that ends the loop;
            // any other button index repeats the load.
            do
            {
                try
                {
                    await settingsManager.LoadLocalStationSettingsAsync();
                    retryLoad = false;
                }
                catch (LocalStationSetupFailedException ex)
                {
                    int result = await dialogService.ShowErrorAsync(ex, [catalogProvider.CurrentCatalog.GetString("Retry"), catalogProvider.CurrentCatalog.GetString("Change Settings")]);
                    // Index 1 is "Change Settings": the loop ends without local settings loaded
                    // and startup carries on, while index 0 retries.
                    if (result == 1)
                    {
                        retryLoad = false;
                    }
                }
                catch (StationInitializationFailedException ex)
                {
                    int result = await dialogService.ShowErrorAsync(ex, [catalogProvider.CurrentCatalog.GetString("Retry"), catalogProvider.CurrentCatalog.GetString("Change Settings")]);
                    if (result == 1)
                    {
                        retryLoad = false;
                    }
                }
                catch (StationNotFoundException ex)
                {
                    int result = await dialogService.ShowErrorAsync(ex, [catalogProvider.CurrentCatalog.GetString("Use local devices"), catalogProvider.CurrentCatalog.GetString("Quit")]);
                    // "Use local devices" sets the override and ends this loop; the full settings
                    // load below then uses the local station.
                    if (result == 0)
                    {
                        useLocalStationOverride = true;
                        retryLoad = false;
                    }
                    else if (result == 1)
                    {
                        // Index 1 is "Quit" and asks the WPF application to shut down.
                        Application.Current.Shutdown();
                    }
                }
            } while (retryLoad);

            // Refresh the stations
            await stationsManager.RefreshAsync();

            // Load settings and initialize station based on settings
            retryLoad = true;
            do
            {
                try
                {
                    // useLocalStationOverride carries the choice made in either
                    // StationNotFoundException handler, so this load and any later pass use the
                    // local station once it is set.
                    await settingsManager.LoadSettingsAsync(useLocalStationOverride);

                    // Only check device status if a server is connected
                    if (hasServer == true)
                    {
                        // Warns when any device of the station just loaded is not initialized.
                        if (testStation.Station.Devices.Any(device => !device.IsInitialized))
                        {
                            int result = await dialogService.ShowMessageAsync("One or more station devices are not connected!", [catalogProvider.CurrentCatalog.GetString("Retry"), catalogProvider.CurrentCatalog.GetString("Continue")], "Warning!");
                            if (result != 1)
                            {
                                // Any index other than 1 ("Continue") jumps to the loop condition
                                // with retryLoad still true, so LoadSettingsAsync runs again; for
                                // example, result 0 (Retry) reloads settings and checks the
                                // devices again.
                                continue;
                            }
                            else
                            {
                                retryLoad = false;
                            }
                        }
                    }
                    // Reached after a load with no device problem or after "Continue", and ends
                    // the loop.
                    retryLoad = false;
                }
                catch (ServerConnectionFailedException ex)
                {
                    int result = await dialogService.ShowErrorAsync(ex, [catalogProvider.CurrentCatalog.GetString("Retry"), catalogProvider.CurrentCatalog.GetString("Change Settings")]);
                    if (result == 1)
                    {
                        retryLoad = false;
                    }
                }
                catch (StationInitializationFailedException ex)
                {
                    int result = await dialogService.ShowErrorAsync(ex, [catalogProvider.CurrentCatalog.GetString("Retry"), catalogProvider.CurrentCatalog.GetString("Change Settings")]);
                    if (result == 1)
                    {
                        retryLoad = false;
                    }
                }
                catch (StationNotFoundException ex)
                {
                    int result = await dialogService.ShowErrorAsync(ex, [catalogProvider.CurrentCatalog.GetString("Use local devices"), catalogProvider.CurrentCatalog.GetString("Quit")]);
                    // Unlike the first loop, picking "Use local devices" here leaves retryLoad
                    // true, so the loop runs LoadSettingsAsync again with the override set.
                    if (result == 0)
                    {
                        useLocalStationOverride = true;
                    }
                    else if (result == 1)
                    {
                        Application.Current.Shutdown();
                    }
                }
            } while (retryLoad);

            if (hasServer == true)
            {
                // The VISA warning appears only with a server, a LocalStation active and no way to
                // detect local station devices.
                if (testStation.Station is LocalStation && !stationsManager.CanDetectLocalStationDevices)
                {
                    await dialogService.ShowMessageAsync(
                        catalogProvider.CurrentCatalog.GetString("Could not find an installed VISA driver. VISA is required to detect/communicate with USB devices. Please install a VISA driver if you want to use local USB devices."),
                        [catalogProvider.CurrentCatalog.GetString("OK")],
                        catalogProvider.CurrentCatalog.GetString("Warning!"),
                        [new MessageHyperlink(catalogProvider.CurrentCatalog.GetString("VISA driver"), MessageHyperlinkType.External, "https://instruments.example/resources/programming")]);
                }
            }


            // Load database settings
            retryLoad = true;
            // Retries until the database settings load or the user chooses to clear them.
            do
            {
                try
                {
                    await settingsManager.LoadDatabaseSettingsAsync();
                    retryLoad = false;
                }
                catch (DatabaseConnectionFailedException ex)
                {
                    int result = await dialogService.ShowErrorAsync(ex, [catalogProvider.CurrentCatalog.GetString("Retry"), catalogProvider.CurrentCatalog.GetString("Clear Database Settings")]);
                    if (result == 1)
                    {
                        retryLoad = false;
                        // Tells other listeners that the database settings were dropped, since the
                        // load did not succeed.
                        Messenger.Send<DatabaseClearedMessage>(new());
                    }
                }
            } while (retryLoad);

            // If no ServerChangedMessage arrived during startup, the user goes to first-time
            // server setup; both targets use the same "application" key.
            if (hasServer == true)
            {
                await navigationService.NavigateToAsync<ApplicationViewModel>("application");
            }
            else
            {
                await navigationService.NavigateToAsync<FirstTimeServerViewModel>("application");
            }
        }
    }

    /// <summary>
    /// Logs the failure twice, once through ILogger with the raw error as a structured value and
    /// once through the logging service with the localized text plus the error. It then shows the
    /// localized warning.
    /// </summary>
    private async void HandlePortFailedMessage(FailedToStartServerMessage message)
    {
        var errorMessage = catalogProvider.CurrentCatalog.GetString("Cable Assembly internal server failed to start. Cable Assembly cannot receive input from external sources.");
        logger.LogWarning("Cable Assembly internal server failed to start. Cable Assembly cannot receive input from external sources. Error Message: {errorMessage}", message.ErrorMessage);
        loggingService.Log(ELogLevel.Warning, errorMessage + " " + message.ErrorMessage + ".");
        await dialogService.ShowMessageAsync(errorMessage, "Warning!");
    }

    private void HandleServerChangedMessage(ServerChangedMessage message)
    {
        // Any server change marks startup as having a server; the message content is not read.
        hasServer = true;
    }
}
