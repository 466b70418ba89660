/*
 * Builds the two kinds of station: a local one, with no devices or peripherals and tied to the
 * injected printer and exporter factories, and a server one that wraps an existing station with
 * its server address.
 */
using CableAssembly.Models.Factories;
using Cybevel.Core.Localization;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Peripherals;
using Cybevel.TestPlanAutomation.Stations;
using System.Collections.Generic;

namespace CableAssembly.Models.Stations
{
    internal class StationFactory
    {
        private readonly LocalPrinterFactory localPrinterFactory;
        private readonly LocalExporterFactory localExporterFactory;

        public StationFactory(LocalPrinterFactory localPrinterFactory, LocalExporterFactory localExporterFactory, ICatalogProvider catalogProvider)
        {
            this.localPrinterFactory = localPrinterFactory;
            this.localExporterFactory = localExporterFactory;
            catalogProvider.CurrentCatalog.GetString("Local Devices Only");
        }

        public LocalStation CreateLocalStation()
        {
            // Every call returns a new instance with fresh empty lists, so local stations never
            // share device or peripheral collections.
            return new LocalStation("Local Devices Only", new List<IDevice>(), new List<IPeripheral>(), localPrinterFactory, localExporterFactory);
        }

        public ServerStation CreateServerStation(Station station, string serverAddress)
        {
            return new ServerStation(station, serverAddress);
        }
    }
}
