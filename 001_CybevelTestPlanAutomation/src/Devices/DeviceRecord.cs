/*
 * JSON record of one device: IDs, optional station and port, addresses and serial number.
 */
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Devices
{
    internal class DeviceRecord
    {
        public int ID { get; set; }

        public int DeviceTypeID { get; set; }

        public int? StationID { get; set; }

        /// <summary>
        /// The serial number is read from and written to the JSON key "uid".
        /// </summary>
        [JsonPropertyName("uid")]
        public string SerialNumber { get; set; }

        public string IPAddress { get; set; }

        public int? Port { get; set; }

        public string Address { get; set; }
    }
}
