/*
 * Presents one test station to the UI: its name, device view models, printer name and the paths of
 * up to two exporters. On a local station it also offers commands to pick or clear export folders
 * and to clear the printer. Displayed values are re-read from the station rather than taken from
 * messages. Commands change the station and send a messenger notification, and the handlers
 * registered in the constructor then re-read the station's peripherals or exporter properties.
 * Catalog changes arrive through Update, which refreshes every text so "N/A" and local station
 * names follow the current language.
 */
using CableAssembly.Messages;
using CableAssembly.Models.Stations;
using CableAssembly.ViewModels.Devices;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Cybevel.Core.Localization;
using Cybevel.Core.ViewModel;
using Cybevel.TestPlanAutomation.Peripherals;
using Cybevel.TestPlanAutomation.Stations;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.ViewModels
{
    internal class StationViewModel : ViewModelBase, Cybevel.Core.IObserver<NGettext.ICatalog>
    {
        /// <summary>
        /// Only a LocalStation enables the commands; other IStation kinds are shown read-only, with
        /// their exporters read from their peripherals.
        /// </summary>
        readonly IStation station;
        private List<DeviceViewModel> devices;
        private string printerName;
        private string exportLocation;
        private string secondExportLocation;
        public StationViewModel(IStation station, PrinterSelectionViewModel printerSelection, DeviceViewModelFactory deviceViewModelFactory, ICatalogProvider catalogProvider, Cybevel.Core.Presentation.IFileAndFolderSelectionService folderSelectionService)
        {
            // Fields are assigned before Update runs at the end of the constructor, because Update
            // reads catalogProvider and station.
            this.station = station;
            this.catalogProvider = catalogProvider;
            this.deviceViewModelFactory = deviceViewModelFactory;
            this.folderSelectionService = folderSelectionService;
            Devices = station.Devices.Select(device => deviceViewModelFactory.CreateDeviceViewModel(device)).ToList();
            PrinterSelection = printerSelection;
            // Set before Update, because Update uses it to decide whether the station name is
            // translated.
            IsLocalStation = station is LocalStation;

            catalogProvider.WeakSubscribe(this);
            // Fills PrinterName, both export locations and Name for the current catalog right away
            // instead of waiting for a catalog change.
            Update(catalogProvider.CurrentCatalog);

            // The (r, m) form hands the recipient to the handler so the lambdas do not capture
            // this; all three handlers ignore the message contents and re-read the station.
            Messenger.Register<StationViewModel, PrinterChangedMessage>(this, (r, m) => r.HandlePrinterChangedMessage(m));
            Messenger.Register<StationViewModel, ExporterChangedMessage>(this, (r, m) => r.HandleExporterChangedMessage(m));
            Messenger.Register<StationViewModel, DevicesChangedMessage>(this, (r, m) => r.HandleDevicesChangedMessage(m));

        }

        ~StationViewModel()
        {
            // Removes the three registrations made in the constructor.
            Messenger.Unregister<PrinterChangedMessage>(this);
            Messenger.Unregister<ExporterChangedMessage>(this);
            Messenger.Unregister<DevicesChangedMessage>(this);
        }

        /// <summary>
        /// Backed by a plain field written in Update, which raises the change notification for Name
        /// itself.
        /// </summary>
        public override string Name { get { return name; } }

        //these would be localized for baked in names
        private string name;

        /// <summary>
        /// Underlying station.
        /// </summary>
        public IStation Station { get { return station; } }

        /// <summary>
        /// List of devices.
        /// </summary>
        public List<DeviceViewModel> Devices
        {
            get { return devices; }
            private set { SetProperty(ref devices, value); }
        }
        /// <summary>
        /// Name of the local printer
        /// </summary>
        public string PrinterName
        {
            get { return printerName; }
            private set { SetProperty(ref printerName, value); }
        }
        /// <summary>
        /// Printer selection.
        /// </summary>
        public PrinterSelectionViewModel PrinterSelection
        {
            get { return printerSelectionViewModel; }
            private set { SetProperty(ref printerSelectionViewModel, value); }
        }

        /// <summary>
        /// Export location for first exporter.
        /// </summary>
        public string ExportLocation
        {
            get { return exportLocation; }
            private set { SetProperty(ref exportLocation, value); }
        }
        public string SecondExportLocation
        {
            get { return secondExportLocation; }
            private set { SetProperty(ref secondExportLocation, value); }
        }
        /// <summary>
        /// Is this a station on this machine?
        /// </summary>
        public bool IsLocalStation { get; private set; }

        private readonly ICatalogProvider catalogProvider;
        private readonly Cybevel.Core.Presentation.IFileAndFolderSelectionService folderSelectionService;

        private readonly DeviceViewModelFactory deviceViewModelFactory;
        private PrinterSelectionViewModel printerSelectionViewModel;
        /// <summary>
        /// Change the export location. Exporter parameter can be set to ExporterOne or 
        /// ExporterTwo to determine behaviour.
        /// </summary>
        public RelayCommand<EExporter> ChangeExportLocationCommand
        {
            get
            {
                // Created on first read and then reused, so every binding gets the same command
                // instance.
                if (changeExportLocationCommand == null)
                {
                    changeExportLocationCommand = new RelayCommand<EExporter>(
                        exporter =>
                        {
                            // Opens a folder picker titled with the translated "Export Location";
                            // cancelling leaves both exporters unchanged and sends no message.
                            Cybevel.Core.Presentation.FileAndFolderSelectionResult selectionResult = folderSelectionService.SelectFolder(catalogProvider.CurrentCatalog.GetString("Export Location"));

                            if (selectionResult.FileOrFolderSelected)
                            {
                                switch (exporter)
                                {
                                    // The cast matches the canExecute check below, which enables
                                    // the command only for a LocalStation.
                                    case ViewModels.EExporter.First:
                                        ((LocalStation)station).SetExporter(selectionResult.Path);
                                        // The message carries the exporter just set and the slot
                                        // it belongs to; HandleExporterChangedMessage then
                                        // refreshes both location strings.
                                        Messenger.Send(new ExporterChangedMessage(((LocalStation)station).Exporter, exporter));
                                        break;
                                    case ViewModels.EExporter.Second:
                                        ((LocalStation)station).SetSecondExporter(selectionResult.Path);
                                        Messenger.Send(new ExporterChangedMessage(((LocalStation)station).SecondExporter, exporter));
                                        break;
                                }
                            }
                        },
                        exporter =>
                        {
                            // The is test is already false for null, so this is true exactly when
                            // the station is a LocalStation.
                            return station != null && station is LocalStation;
                        });
                }
                return changeExportLocationCommand;
            }
        }
        public RelayCommand<EExporter> ClearExportLocationCommand
        {
            get
            {
                if (clearExportLocationCommand == null)
                {
                    clearExportLocationCommand = new RelayCommand<EExporter>(
                        exporter =>
                        {
                            // An EExporter value other than First or Second clears nothing but
                            // still sends a message carrying the first exporter.
                            switch (exporter)
                            {
                                case ViewModels.EExporter.First:
                                    ((LocalStation)station).ClearExporter();
                                    break;
                                case ViewModels.EExporter.Second:
                                    ((LocalStation)station).ClearSecondExporter();
                                    break;
                            }

                            // The message carries the exporter of the location that was cleared.
                            Messenger.Send(new ExporterChangedMessage(exporter == ViewModels.EExporter.Second ? ((LocalStation)station).SecondExporter : ((LocalStation)station).Exporter, exporter));
                        },
                        exporter =>
                        {
                            return station != null && station is LocalStation;
                        });
                }
                return clearExportLocationCommand;
            }
        }


        private RelayCommand clearPrinterCommand;
        public RelayCommand ClearPrinterCommand
        {
            get
            {
                if (clearPrinterCommand == null)
                {
                    clearPrinterCommand = new RelayCommand(
                        () =>
                        {
                            ((LocalStation)station).ClearPrinter();
                            // Sends the Printer value left after clearing; the handler ignores it
                            // and looks up the first IPrinter among the station's peripherals.
                            Messenger.Send(new PrinterChangedMessage(((LocalStation)station).Printer));
                        },
                        () =>
                        {
                            return station != null && station is LocalStation;
                        });
                }
                return clearPrinterCommand;
            }
        }

        private RelayCommand<EExporter> changeExportLocationCommand;
        private RelayCommand<EExporter> clearExportLocationCommand;

        private void HandlePrinterChangedMessage(PrinterChangedMessage message)
        {
            UpdatePrinterName();
        }

        private void HandleExporterChangedMessage(ExporterChangedMessage message)
        {
            // Both locations are refreshed for any exporter message, whichever slot it names.
            UpdateExportLocation();
            UpdateSecondExportLocation();
        }

        private void HandleDevicesChangedMessage(DevicesChangedMessage message)
        {
            // Rebuilds every device view model from the station; assigning a new list instance
            // raises change notification for Devices even when the devices are the same.
            Devices = station.Devices.Select(device => deviceViewModelFactory.CreateDeviceViewModel(device)).ToList();
        }

        private string DeterminePrinterName()
        {
            // Only the first IPrinter among the peripherals is shown; with none, the translated
            // "N/A" is returned.
            IPrinter printer = station.Peripherals.FirstOrDefault(peripheral => peripheral is IPrinter) as IPrinter;
            if (printer != null)
            {
                return printer.Name;
            }
            else
            {
                return catalogProvider.CurrentCatalog.GetString("N/A");
            }
        }

        private string DetermineExportLocation(EExporter whichExporter)
        {
            // A null exporter, from an empty slot or too few exporter peripherals, shows as the
            // translated "N/A".
            IExporter exporter = DetermineExporter(whichExporter);
            if (exporter != null)
            {
                return exporter.Path;
            }
            else
            {
                return catalogProvider.CurrentCatalog.GetString("N/A");
            }
        }

        private IExporter DetermineExporter(EExporter whichExporter)
        {
            // Local stations expose dedicated exporter properties; other stations are searched in
            // peripheral order.
            if (station is LocalStation)
            {
                switch (whichExporter)
                {
                    case ViewModels.EExporter.First:
                        return ((LocalStation)station).Exporter;
                    case ViewModels.EExporter.Second:
                        return ((LocalStation)station).SecondExporter;
                }
            }
            else
            {
                // Keeps peripheral order, so the first IExporter maps to First and the second to
                // Second. Example: with one exporter peripheral, First returns it, and Second
                // falls through to null and is shown as "N/A".
                List<IExporter> exporters = station.Peripherals.Where(peripheral => peripheral is IExporter).Select(exporterPeripheral => exporterPeripheral as IExporter).ToList();

                if (whichExporter == ViewModels.EExporter.First && exporters.Count() >= 1)
                {
                    return exporters[0];
                }
                else if (whichExporter == ViewModels.EExporter.Second && exporters.Count() >= 2)
                {
                    return exporters[1];
                }

            }
            // Also reached for an EExporter value other than First or Second on a local station.
            return null;
        }

        private void UpdatePrinterName()
        {
            PrinterName = DeterminePrinterName();
        }

        private void UpdateExportLocation()
        {
            ExportLocation = DetermineExportLocation(EExporter.First);
        }

        private void UpdateSecondExportLocation()
        {
            SecondExportLocation = DetermineExportLocation(EExporter.Second);
        }

        /// <summary>
        /// All strings are taken from catalogProvider.CurrentCatalog rather than from the catalog
        /// passed in.
        /// </summary>
        public void Update(NGettext.ICatalog value)
        {
            UpdatePrinterName();
            UpdateExportLocation();
            UpdateSecondExportLocation();
            //Update name and localization
            if (IsLocalStation)
            {
                // A local station's name is used as a catalog key and translated; a remote
                // station's name is shown as received.
                this.name = catalogProvider.CurrentCatalog.GetString(station.Name);
            }
            else
            {
                this.name = station.Name;
            }
            // Needed because name is written directly rather than through SetProperty.
            OnPropertyChanged("Name");

        }
    }
}
