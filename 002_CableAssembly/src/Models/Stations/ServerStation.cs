/*
 * Wraps a station obtained from a server, copying its name, ID, devices and peripherals and adding
 * the server address, so it can be handled like any other cable assembly station.
 */
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Peripherals;
using Cybevel.TestPlanAutomation.Stations;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.Models.Stations
{
    internal class ServerStation : Station, ICableAssemblyStation
    {
        public ServerStation(Station station, string serverAddress) : base(station.Name, station.ID, station.Devices, station.Peripherals)
        {
            Server = serverAddress;
        }

        public string Server { get; private set; }

        public void SetDevices(IEnumerable<IDevice> devices)
        {
            // Replaces the list with a copy of the given sequence.
            Devices = devices.ToList();
        }

        public void SetPeripherals(IEnumerable<IPeripheral> peripherals)
        {
            Peripherals = peripherals.ToList();
        }
    }
}
