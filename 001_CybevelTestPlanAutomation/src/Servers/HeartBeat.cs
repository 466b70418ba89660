using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Servers
{
    /// <summary>
    /// Represents a heartbeat from a Cybevel instrument.
    /// </summary>
    class HeartBeat
    {
        /// <summary>
        /// The serial number of the instrument.
        /// </summary>
        [JsonPropertyName("serialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// The model name of the instrument.
        /// </summary>
        [JsonPropertyName("model")]
        public string Model { get; set; }

        /// <summary>
        /// The port, if manually set.
        /// </summary>
        [JsonPropertyName("port")]
        public int Port { get; set; }

        /// <summary>
        /// The firmware version of the instrument.
        /// </summary>
        [JsonPropertyName("firmwareVersion")]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// The address.
        /// </summary>
        [JsonPropertyName("address")]
        public string Address { get { return "Cybevel-" + Model + "-" + SerialNumber; } }

        /// <summary>
        /// The IP address of the instrument.
        /// </summary>
        [JsonPropertyName("ipAddress")]
        public string IPAddress { get; set; }

        /// <summary>
        /// The address of the server this instrument is connected to.
        /// </summary>
        [JsonPropertyName("serverAddress")]
        public string ServerAddress { get; set; }

        /// <summary>
        /// The instrument's current status on the server's side.
        /// </summary>
        [JsonPropertyName("status")]
        public string Status { get; set; }

        /// <summary>
        /// How long the instrument has been connected to the server.
        /// </summary>
        [JsonPropertyName("uptime")]
        public int Uptime { get; set; }
    }
}
