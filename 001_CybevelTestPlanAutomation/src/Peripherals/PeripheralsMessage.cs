/*
 * Wraps the PeripheralRecord list that System.Text.Json maps to the JSON key message.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Peripherals
{
    internal class PeripheralsMessage
    {
        [JsonPropertyName("message")]
        public List<PeripheralRecord> PeripheralRecords { get; set; }
    }
}
