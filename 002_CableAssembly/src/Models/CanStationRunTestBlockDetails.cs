/*
 * Holds the station-level answer to whether a test station can run a test block: the pass flag, a
 * headline message, extra sub-messages and the per-device results behind it. The sub-details
 * sequence is copied into a list at construction, so a lazy query passed in is evaluated once
 * there. The device list is stored as given.
 */
using Cybevel.Hardware.Devices.General;
using System.Collections.Generic;
using System.Linq;

namespace CableAssembly.Models
{
    internal class CanStationRunTestBlockDetails
    {
        public CanStationRunTestBlockDetails(bool stationCanRunTestBlock, string details, IEnumerable<string> subDetails, List<CanDeviceRunTestBlockDetails> canDevicesRunTestBlockDetails)
        {
            StationCanRunTestBlock = stationCanRunTestBlock;
            Details = details;
            SubDetails = subDetails.ToList();
            CanDevicesRunTestBlockDetails = canDevicesRunTestBlockDetails;
        }
        
        public bool StationCanRunTestBlock { get; private set; }
        public string Details { get; private set; }
        public IReadOnlyList<string> SubDetails { get; private set; }

        public List<CanDeviceRunTestBlockDetails> CanDevicesRunTestBlockDetails { get; private set; }
    }
}
