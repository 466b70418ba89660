using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Stations
{
    /// <summary>
    /// Represents a message from the Test Automation Server.
    /// </summary>
    class StationsMessage
    {
        /// <summary>
        /// Gets or sets the station records.
        /// </summary>
        [JsonPropertyName("message")]
        public List<StationRecord> StationRecords { get; set; }
    }
}
