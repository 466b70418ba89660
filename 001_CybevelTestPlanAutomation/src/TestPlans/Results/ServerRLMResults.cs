using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.Results
{
    /// <summary>
    /// RLM results add per-expression pass/fail entries under "tests".
    /// </summary>
    internal class ServerRLMResults: ServerResults
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerRLMResults"/> class.
        /// </summary>
        public ServerRLMResults()
        {

        }

        [JsonPropertyName("tests"), Cybevel.Core.Attributes.JsonRequired]
        public Dictionary<string, bool> PassFailResults { get; set; }
    }
}
