/*
 * Holds the services and shared view models SettingsViewModel needs and builds it on request, so a
 * caller supplies only the theme list, the print application path and the application version.
 * Each call creates a new SettingsViewModel, but every one gets the same NewServerViewModel,
 * NewDatabaseViewModel, StationSelectionViewModel and CulturesViewModel instances this factory was
 * given.
 */
using CableAssembly.Models;
using CableAssembly.Models.Legacy;
using CableAssembly.Models.Servers;
using CableAssembly.Models.Stations;
using CableAssembly.ViewModels.Devices;
using CableAssembly.ViewModels.Factories;
using Microsoft.Extensions.Logging;
using Cybevel.Core.Localization;
using Cybevel.Core.Logging;
using Cybevel.Core.Navigation;
using Cybevel.Core.Presentation;
using Cybevel.Core.Security;
using Cybevel.Core.Theming;
using System;
using System.Collections.Generic;

namespace CableAssembly.ViewModels
{
    internal class SettingsViewModelFactory
    {
        private readonly Server server;
        private readonly OperationsCoordinator operationsCoordinator;
        private readonly StationsManager stationsManager;
        private readonly MS12001Database ms12001Database;
        private readonly UserViewModel userViewModel;
        private readonly NewServerViewModel newServerViewModel;
        private readonly NewDatabaseViewModel newDatabaseViewModel;
        private readonly StationSelectionViewModel stationSelectionViewModel;
        private readonly StationViewModelFactory stationViewModelFactory;
        private readonly CulturesViewModel culturesViewModel;
        private readonly DeviceViewModelFactory deviceViewModelFactory;
        private readonly ICatalogProvider catalogProvider;
        private readonly INavigationService navigationService;
        private readonly IPasswordService passwordService;
        private readonly IDialogService dialogService;
        private readonly IThemeService themeService;
        private readonly ILoggingService loggingService;
        private readonly ILogger<SettingsViewModel> logger;

        public SettingsViewModelFactory(Server server, OperationsCoordinator operationsCoordinator, StationsManager stationsManager, MS12001Database ms12001Database, UserViewModel userViewModel, NewServerViewModel newServerViewModel, NewDatabaseViewModel newDatabaseViewModel, StationSelectionViewModel stationSelectionViewModel, CulturesViewModel culturesViewModel, StationViewModelFactory stationViewModelFactory, DeviceViewModelFactory deviceViewModelFactory, ICatalogProvider catalogProvider, INavigationService navigationService, IPasswordService passwordService, IDialogService dialogService, IThemeService themeService, ILoggingService loggingService, ILogger<SettingsViewModel> logger)
        {
            this.server = server;
            this.operationsCoordinator = operationsCoordinator;
            this.stationsManager = stationsManager;
            this.ms12001Database = ms12001Database;
            this.userViewModel = userViewModel;
            this.newServerViewModel = newServerViewModel;
            this.newDatabaseViewModel = newDatabaseViewModel;
            this.stationSelectionViewModel = stationSelectionViewModel;
            this.culturesViewModel = culturesViewModel;
            this.stationViewModelFactory = stationViewModelFactory;
            this.deviceViewModelFactory = deviceViewModelFactory;
            this.catalogProvider = catalogProvider;
            this.navigationService = navigationService;
            this.passwordService = passwordService;
            this.dialogService = dialogService;
            this.themeService = themeService;
            this.loggingService = loggingService;
            this.logger = logger;
        }

        /// <summary>
        /// The arguments are positional and must follow the SettingsViewModel constructor's order,
        /// which differs from this factory's: the version goes fifth, and the themes and print path
        /// go last. Every created view model registers its own message handlers and subscribes to
        /// the theme service, and all of them share the sub-view-models held here.
        /// </summary>
        public SettingsViewModel CreateSettingsViewModel(List<EApplicationTheme> themes, string printApplicationPath, Version cableAssemblyVersion)
        {
            return new SettingsViewModel(server, operationsCoordinator, stationsManager, ms12001Database, cableAssemblyVersion, userViewModel, newServerViewModel, newDatabaseViewModel, stationSelectionViewModel, culturesViewModel, stationViewModelFactory, deviceViewModelFactory, catalogProvider, navigationService, passwordService, dialogService, themeService, loggingService, logger, themes, printApplicationPath);
        }
    }
}
