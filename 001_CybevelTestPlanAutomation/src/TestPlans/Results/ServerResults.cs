/*
 * Holds the fields that every results record sent to the Test Automation Server shares, each one
 * required and sent under the JSON name shown. ServerResultsBuilderCore fills most of them, and
 * subclasses add their own members.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Cybevel.TestPlanAutomation.Converters;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Represents test results intended to be published to a Test Automation Server.
    /// </summary>
    internal class ServerResults
    {
        [JsonPropertyName("fields"), Cybevel.Core.Attributes.JsonRequired]
        public Dictionary<string, string> CustomFields { get; set; }

        [JsonPropertyName("testDut"), Cybevel.Core.Attributes.JsonRequired]
        public string DUTSerialNumber { get; set; }

        [JsonPropertyName("testPlan"), Cybevel.Core.Attributes.JsonRequired]
        public string TestPlanUUID { get; set; }

        [JsonPropertyName("testBlockId"), Cybevel.Core.Attributes.JsonRequired]
        public int TestBlockID { get; set; }

        [JsonPropertyName("procedureId"), Cybevel.Core.Attributes.JsonRequired]
        public int ProcedureID { get; set; }

        [JsonPropertyName("serialNum"), Cybevel.Core.Attributes.JsonRequired]
        public string DeviceSerialNumber { get; set; }

        [JsonPropertyName("summary"), Cybevel.Core.Attributes.JsonRequired]
        public bool OverallPassed { get; set; }

        /// <summary>
        /// Written through a custom converter rather than in the enum's default JSON form.
        /// </summary>
        [JsonPropertyName("testStatus"), Cybevel.Core.Attributes.JsonRequired]
        [JsonConverter(typeof(JSONTestStatusConverter))]
        public ETestStatus TestStatus { get; set; }

        /// <summary>
        /// Nested maps of nullable doubles; polarity records set this to an empty map in their
        /// constructor, while RLM records fill it from the readings.
        /// </summary>
        [JsonPropertyName("results"), Cybevel.Core.Attributes.JsonRequired]
        public Dictionary<string, Dictionary<string, Dictionary<string, double?>>> Results { get; set; }
    }
}
