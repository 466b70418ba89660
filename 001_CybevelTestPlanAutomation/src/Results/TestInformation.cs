/*
 * Carries the station, test plan, test block, device serial number, UUIDs and custom field
 * responses that go with a set of results, all as strings under camel-case JSON keys.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Results
{
    public class TestInformation
    {
        [JsonPropertyName("station")]
        public string StationName { get; set; }

        [JsonPropertyName("testPlan")]
        public string TestPlanName { get; set; }

        [JsonPropertyName("testBlock")]
        public string TestBlockName { get; set; }

        [JsonPropertyName("fieldResponses")]
        public Dictionary<string, string> CustomFieldValues { get; set; }

        /// <summary>
        /// Kept as a plain string, so no date parsing or format check happens here.
        /// </summary>
        [JsonPropertyName("measurementDate")]
        public string MeasureDate { get; set; }

        [JsonPropertyName("testPlanUUID")]
        public string TestPlanUUID { get; set; }

        [JsonPropertyName("testBlockUUID")]
        public string TestBlockUUID { get; set; }

        [JsonPropertyName("deviceSerialNumber")]
        public string DeviceSN { get; set; }
    }
}
