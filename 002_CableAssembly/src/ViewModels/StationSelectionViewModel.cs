/*
 * Lets the user choose a test station from a list and makes it the active station. The list is
 * rebuilt from the stations manager whenever a StationsUpdatedMessage arrives: each station is
 * wrapped in a view model and the first is selected. The select command hands the chosen station
 * to the shared TestStation, warns about uninitialized devices or a missing VISA driver, and
 * reports any failure. The IsInitializingStation flag disables the command while this runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CableAssembly.Messages;
using CableAssembly.Models.Stations;
using CableAssembly.Models.Testing;
using CableAssembly.ViewModels.Factories;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Presentation;
using Cybevel.Core.ViewModel;

namespace CableAssembly.ViewModels;

internal class StationSelectionViewModel
    : ViewModelBase
{
    private readonly TestStation testStation;
    private readonly StationsManager stationsManager;
    /// <summary>
    /// True while SelectStationCommand is running; the command's can-execute check reads it.
    /// </summary>
    private bool isInitializingStation;
    private IReadOnlyList<StationViewModel> stations;
    private StationViewModel selectedStation;
    private AsyncRelayCommand selectStationCommand;
    private readonly ICatalogProvider catalogProvider;
    private readonly IDialogService dialogService;
    private readonly ILoggingService loggingService;
    private readonly ILogger<StationSelectionViewModel> logger;
    private readonly StationViewModelFactory stationViewModelFactory;

    public StationSelectionViewModel(TestStation testStation,
                                   StationsManager stationsManager,
                                   StationViewModelFactory stationViewModelFactory,
                                   ICatalogProvider catalogProvider,
                                   IDialogService dialogService,
                                   ILoggingService loggingService,
                                   ILogger<StationSelectionViewModel> logger)
    {
        this.testStation = testStation;
        this.stationsManager = stationsManager;
        this.stationViewModelFactory = stationViewModelFactory;
        this.catalogProvider = catalogProvider;
        this.dialogService = dialogService;
        this.loggingService = loggingService;
        this.logger = logger;
        Messenger.Register<StationsUpdatedMessage>(this, (r, m) => ((StationSelectionViewModel)r).HandleStationsUpdatedMessage(m));
    }

    public override string Name => "Select Station";

    public bool IsInitializingStation
    {
        get => isInitializingStation;
        private set
        {
            SetProperty(ref isInitializingStation, value);
            // Without this notification the bound command would not query can-execute again, and
            // the button would stay enabled during initialization.
            SelectStationCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Created on first access and then reused. The second lambda makes the command executable only
    /// when no station initialization is in progress.
    /// </summary>
    public AsyncRelayCommand SelectStationCommand => selectStationCommand ??= new(async () =>
    {
        IsInitializingStation = true;
        try
        {
            // The selected view model's Station is cast to ICableAssemblyStation. A failed cast or
            // a null SelectedStation throws inside the try and ends in the error dialog below.
            await testStation.SetStationAsync((ICableAssemblyStation)SelectedStation.Station);
            if (testStation.Station.Devices.Any(device => !device.IsInitialized))
            {
                await dialogService.ShowMessageAsync(catalogProvider.CurrentCatalog.GetString("One or more station devices are not connected!"), [catalogProvider.CurrentCatalog.GetString("OK")], catalogProvider.CurrentCatalog.GetString("Warning!"));
            }
            // Checked after the station is set, so it applies to the newly active station.
            if (testStation.Station is LocalStation && !stationsManager.CanDetectLocalStationDevices)
            {
                await dialogService.ShowMessageAsync(
                    catalogProvider.CurrentCatalog.GetString("Could not find an installed VISA driver. VISA is required to detect/communicate with USB devices. Please install a VISA driver if you want to use local USB devices."),
                    [catalogProvider.CurrentCatalog.GetString("OK")],
                    catalogProvider.CurrentCatalog.GetString("Warning!"),
                    [new MessageHyperlink(catalogProvider.CurrentCatalog.GetString("VISA driver"), MessageHyperlinkType.External, "https://instruments.example/resources/programming")]);
            }
        }
        catch (Exception ex)
        {
            // Any exception from setting the station or from the warning dialogs is logged to
            // ILogger with the exception and to the logging service with its message. It is then
            // shown as a general localized error.
            logger.LogError(ex, "Could not initialize station devices.");
            loggingService.Log(ELogLevel.Error, catalogProvider.CurrentCatalog.GetString("Could not initialize station devices. Error: {0}.", ex.Message));
            await dialogService.ShowErrorAsync(catalogProvider.CurrentCatalog.GetString("Could not initialize station devices."));
        }
        // Re-enables the command after either success or a handled failure.
        IsInitializingStation = false;
    }, () => !IsInitializingStation);

    public StationViewModel SelectedStation
    {
        get => selectedStation;
        set => SetProperty(ref selectedStation, value);
    }

    public IReadOnlyList<StationViewModel> Stations
    {
        get => stations;
        private set => SetProperty(ref stations, value);
    }

    private void HandleStationsUpdatedMessage(StationsUpdatedMessage message)
    {
        // Rebuilds the whole list rather than updating it, so the previous view model objects,
        // including the selected one, are replaced.
        Stations = stationsManager.Stations
            .Select((station) => stationViewModelFactory.CreateStationViewModel(station))
            .ToList();
        // The first station becomes selected by default; if the stations list is empty, First
        // throws InvalidOperationException.
        SelectedStation = Stations.First();
    }
}
