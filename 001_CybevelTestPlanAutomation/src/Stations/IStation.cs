using System;
using System.Collections.Generic;
using Cybevel.Hardware.Devices.General;
using Cybevel.Hardware.IniFiles;
using Cybevel.TestPlanAutomation.Peripherals;

namespace Cybevel.TestPlanAutomation.Stations
{
    /// <summary>
    /// Represents a Station interface.
    /// </summary>
    public interface IStation : IDisposable
    {
        #region Properties

        /// <summary>
        /// Name of the station.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Database ID of the station.
        /// </summary>
        public int ID { get; }

        /// <summary>
        /// Devices used in this station defined by a list of ini files.
        /// </summary>
        public List<IDevice> Devices { get; }

        /// <summary>
        /// Peripherals used in this station defined by a list of ini files.
        /// </summary>
        public List<IPeripheral> Peripherals { get; }
        #endregion
    }
}
