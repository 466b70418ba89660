/*
 * Groups one serial number with its rl1 and pt1 results and a legacy list for System.Text.Json.
 * Every property is JsonRequired, so deserializing throws when any of the four keys is absent,
 * though a key present with a null value passes.
 */
using Cybevel.Core.Attributes;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.Results
{
    public class CombinedDUTResults
    {
        [JsonPropertyName("dutSerialNumber")]
        [System.Text.Json.Serialization.JsonRequired]
        public string DUTSerialNumber { get; set; }

        [JsonPropertyName("rl1")]
        [System.Text.Json.Serialization.JsonRequired]
        public CombinedILRLResults ILRLResults { get; set; }

        [JsonPropertyName("pt1")]
        [System.Text.Json.Serialization.JsonRequired]
        public CombinedPolarityResults PolarityResults { get; set; }

        [JsonPropertyName("legacy")]
        [System.Text.Json.Serialization.JsonRequired]
        public List<object> LegacyResults { get; set; }
    }
}
