using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// Represents polarity results intended to be published to a Test Automation Server.
    /// </summary>
    class ServerPolarityResults: ServerResults
    {
        /// <summary>
        /// Parallel to PolarityFibers: entry i of each list describes the same channel.
        /// </summary>
        [JsonPropertyName("detectedMap"), Cybevel.Core.Attributes.JsonRequired]
        public List<int> DetectedPolarityMap { get; set; }

        [JsonPropertyName("polarityFibers"), Cybevel.Core.Attributes.JsonRequired]
        public List<int> PolarityFibers { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerPolarityResults"/> class.
        /// </summary>
        public ServerPolarityResults()
        {
            // Starts with an empty results map so the required "results" field is never null.
            Results = new Dictionary<string, Dictionary<string, Dictionary<string, double?>>>();
        }
    }
}
