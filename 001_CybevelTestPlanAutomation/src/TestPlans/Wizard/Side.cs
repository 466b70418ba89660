/*
 * Per-side settings: a Skip list and IL, RL and RLTotal threshold lists whose entries may be JSON
 * null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Cybevel.TestPlanAutomation.TestPlans.Wizard
{
    public class Side
    {
        public List<int> Skip { get; set; }
        [JsonPropertyName("IL")]
        public List<double?> ILThresholds { get; set; }
        [JsonPropertyName("RL")]
        public List<double?> RLThresholds { get; set; }
        [JsonPropertyName("RLTotal")]
        public List<double?> RLTotalThresholds { get; set; }
    }
}
