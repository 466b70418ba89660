/*
 * Models a station made of devices attached to the host PC, with an optional printer and up to two
 * exporters as its peripherals. The printer and exporters are built through the injected factories
 * from a print queue or a path. Each set or clear call rebuilds the Peripherals list from
 * whichever of the three are present. The station has a fixed ID of -1 and no server, which is
 * what callers matching stations by server and ID see. Disposing the station disposes each of its
 * devices.
 */
using CableAssembly.Models.Factories;
using CableAssembly.Models.Peripherals;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Peripherals;
using System.Collections.Generic;
using System.Linq;
using System.Printing;

namespace CableAssembly.Models.Stations
{
    /// <summary>
    /// Class representing a TestStand that only uses devices directly connected to the application host PC.
    /// </summary>
    internal class LocalStation : ICableAssemblyStation
    {
        private readonly LocalPrinterFactory localPrinterFactory;
        private readonly LocalExporterFactory localExporterFactory;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="stationDevices">The devices that are directly connected to the application host PC. </param>
        public LocalStation(string name, IEnumerable<IDevice> stationDevices, IEnumerable<IPeripheral> stationPeripherals, LocalPrinterFactory localPrinterFactory,
            LocalExporterFactory localExporterFactory) : base()
        {
            // Both lists are copied, so later changes to the caller's collections do not reach the
            // station.
            Devices = stationDevices.ToList();
            Peripherals = stationPeripherals.ToList();
            this.localPrinterFactory = localPrinterFactory;
            this.localExporterFactory = localExporterFactory;
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Fixed at -1 for every local station; together with the null Server this is the pair used
        /// to find the matching entry when stations are refreshed.
        /// </summary>
        public int ID { get { return -1; } }

        /// <summary>
        /// Devices that are directly connected to the application host PC.
        /// </summary>
        public List<IDevice> Devices { get; private set; }

        public List<IPeripheral> Peripherals { get; private set; }

        public LocalPrinter Printer { get; private set; }

        public LocalExporter Exporter { get; private set; }

        public LocalExporter SecondExporter { get; private set; }

        public string Server
        {
            get { return null; }
        }

        public void SetDevices(IEnumerable<IDevice> devices)
        {
            Devices = devices.ToList();
        }

        public void SetPeripherals(IEnumerable<IPeripheral> peripherals)
        {
            // A list given here lasts only until the next printer or exporter change, because
            // UpdatePeripherals then replaces it.
            Peripherals = peripherals.ToList();
        }

        public void SetPrinter(PrintQueue printer)
        {
            // Passing null has the same effect as ClearPrinter.
            if(printer == null)
            {
                Printer = null;
            }
            else
            {
                Printer = localPrinterFactory.CreateLocalPrinter(printer);
            }
            UpdatePeripherals();
        }

        public void ClearPrinter()
        {
            Printer = null;
            UpdatePeripherals();
        }

        public void SetExporter(string path)
        {
            if (path == null)
            {
                Exporter = null;
            }
            else
            {
                Exporter = localExporterFactory.CreateLocalExporter(path);
            }
            UpdatePeripherals();
        }

        public void SetSecondExporter(string path)
        {
            if (path == null)
            {
                SecondExporter = null;
            }
            else
            {
                SecondExporter = localExporterFactory.CreateLocalExporter(path);
            }
            UpdatePeripherals();
        }

        public void ClearExporter()
        {
            Exporter = null;
            UpdatePeripherals();
        }

        public void ClearSecondExporter()
        {
            SecondExporter = null;
            UpdatePeripherals();
        }

        public void Dispose()
        {
            // Only the devices are disposed; the printer and exporters are simply dropped with the
            // station.
            foreach (var device in Devices)
            {
                device.Dispose();
            }
        }

        private void UpdatePeripherals()
        {
            var peripherals = new List<IPeripheral>();
            if(Printer != null)
            {
                peripherals.Add(Printer);
            }
            if (Exporter != null)
            {
                peripherals.Add(Exporter);
            }
            if (SecondExporter != null)
            {
                peripherals.Add(SecondExporter);
            }
            // The order is printer, exporter, second exporter; with none set the result is an
            // empty list, not null.
            Peripherals = peripherals;
        }
    }
}
