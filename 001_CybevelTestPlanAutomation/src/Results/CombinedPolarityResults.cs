/*
 * Holds the expected map, detected map and fiber list as integer lists, plus an overall status and
 * station details, for System.Text.Json.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Results
{
    public class CombinedPolarityResults
    {
        [JsonPropertyName("expectedMap")]
        public List<int> ExpectedMapping { get; set; }

        [JsonPropertyName("detectedMap")]
        public List<int> DetectedMapping { get; set; }

        [JsonPropertyName("polarityFibers")]
        public List<int> PolarityFibers { get; set; }

        /// <summary>
        /// Nullable, so a missing status stays distinct from false.
        /// </summary>
        [JsonPropertyName("status")]
        public bool? OverallPassed { get; set; }

        [JsonPropertyName("info")]
        public List<TestInformation> TestInformation { get; set; }
    }
}
