/*
 * JSON wrapper whose "message" array holds the device records.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Devices
{
    internal class DevicesMessage
    {
        [JsonPropertyName("message")]
        public List<DeviceRecord> DeviceRecords { get; set; }
    }
}
