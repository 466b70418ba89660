using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Peripherals;
using Cybevel.TestPlanAutomation.Stations;
using System.Collections.Generic;

namespace CableAssembly.Models.Stations
{
    /// <summary>
    /// A station as the application sees it: the local station or a station received from a server.
    /// </summary>
    internal interface ICableAssemblyStation : IStation
    {
        /// <summary>
        /// Gets the address of the server the station came from; null for the local station.
        /// </summary>
        string Server { get; }

        /// <summary>
        /// Replaces the station's devices.
        /// </summary>
        /// <param name="devices">The new devices.</param>
        void SetDevices(IEnumerable<IDevice> devices);

        /// <summary>
        /// Replaces the station's peripherals.
        /// </summary>
        /// <param name="peripherals">The new peripherals.</param>
        void SetPeripherals(IEnumerable<IPeripheral> peripherals);
    }
}
