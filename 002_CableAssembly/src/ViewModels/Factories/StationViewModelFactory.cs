/*
 * Creates a station view model for a given station. It combines the station with a printer
 * selection view model built for it, plus the services and device view model factory supplied at
 * construction.
 */
using CableAssembly.ViewModels.Devices;
using Cybevel.Core.Localization;
using Cybevel.Core.Presentation;
using Cybevel.TestPlanAutomation.Stations;

namespace CableAssembly.ViewModels.Factories
{
    internal class StationViewModelFactory
    {
        private readonly ICatalogProvider catalogProvider;
        private readonly IFileAndFolderSelectionService folderSelectionService;
        private readonly PrinterSelectionFactory printerSelectionFactory;
        private readonly DeviceViewModelFactory deviceViewModelFactory;

        public StationViewModelFactory(ICatalogProvider catalogProvider, IFileAndFolderSelectionService folderSelectionService,
            PrinterSelectionFactory printerSelectionFactory, DeviceViewModelFactory deviceViewModelFactory)
        {
            this.catalogProvider = catalogProvider;
            this.folderSelectionService = folderSelectionService;
            this.printerSelectionFactory = printerSelectionFactory;
            this.deviceViewModelFactory = deviceViewModelFactory;
        }

        public StationViewModel CreateStationViewModel(IStation station)
        {
            // A new printer selection is built on each call, and it is null unless the station is
            // a LocalStation. The device view model factory is passed through rather than used
            // here.
            return new StationViewModel(station, printerSelectionFactory.CreatePrinterSelectionViewModel(station), deviceViewModelFactory, catalogProvider, folderSelectionService);
        }
    }
}
