using System;
using System.Collections.Generic;
using System.Linq;
using Cybevel.Hardware.Devices.General;
using Cybevel.TestPlanAutomation.Devices;
using Cybevel.TestPlanAutomation.Peripherals;

namespace Cybevel.TestPlanAutomation.Stations
{
    /// <summary>
    /// Represents a station.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class Station : IStation, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Station"/> class.
        /// </summary>
        /// <param name="name">The station name.</param>
        /// <param name="stationID">The station ID.</param>
        /// <param name="stationDevices">The devices that belong to this station.</param>
        /// <param name="stationPeripherals">The peripherals that belong to this station.</param> 
        public Station(string name, int stationID, IEnumerable<IDevice> stationDevices, IEnumerable<IPeripheral> stationPeripherals)
        {
            this.ID = stationID;
            this.Name = name;
            // Copies are taken so later changes to the passed sequences do not alter the station.
            this.Devices = stationDevices.ToList();
            this.Peripherals = stationPeripherals.ToList();
        }

        /// <summary>
        /// The station ID.
        /// </summary>
        public int ID { get; private set; }

        /// <summary>
        /// The station name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The station devices.
        /// </summary>
        public List<IDevice> Devices { get; protected set; }

        /// <summary>
        /// The station peripherals.
        /// </summary>
        public List<IPeripheral> Peripherals { get; protected set; }

        /// <summary>
        /// Only devices are disposed; peripherals are left to their owner.
        /// </summary>
        public void Dispose()
        {
            foreach (var device in Devices)
            {
                // An exception from one device stops disposal of the remaining ones.
                device.Dispose();
            }
        }
    }
}
