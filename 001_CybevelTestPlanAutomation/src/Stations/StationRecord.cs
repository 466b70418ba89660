using System.Collections.Generic;
using Cybevel.TestPlanAutomation.Devices;
using Cybevel.TestPlanAutomation.Peripherals;

namespace Cybevel.TestPlanAutomation.Stations
{
    /// <summary>
    /// Represents a record of a station.
    /// </summary>
    internal class StationRecord
    {
        /// <summary>
        /// Gets or sets the ID of the station.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the name of the station.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The devices assigned to this station.
        /// </summary>
        public List<DeviceID> Devices { get; set; }

        /// <summary>
        /// The peripherals assigned to this station.
        /// </summary>
        public List<PartialPeripheralRecord> Peripherals { get; set; }
    }
}
