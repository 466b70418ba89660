/*
 * Holds per-fiber measurements, named pass/fail flags, an overall status, station details and a
 * completion flag in one JSON object.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Results
{
    public class CombinedILRLResults
    {
        [JsonPropertyName("fibers")]
        public List<FiberMeasurements> FiberMeasurements { get; set; }


        /// <summary>
        /// Each string key maps to a single true (pass) or false (fail) value.
        /// </summary>
        [JsonPropertyName("testResults")]
        public Dictionary<string, bool> PassFailResults { get; set; }

        /// <summary>
        /// Nullable, so a missing status stays distinct from false.
        /// </summary>
        [JsonPropertyName("status")]
        public bool? OverallPassed { get; set; }

        [JsonPropertyName("info")]
        public List<TestInformation> TestInformation { get; set; }

        [JsonPropertyName("isTestCompleted")]
        public bool? IsTestCompleted { get; set; }
    }
}
